// Stand-in for NGUI: the state of one touch (or the mouse) as UICamera hands it on.
using UnityEngine;

public class MouseOrTouch
{
	public Vector2 pos;
}
