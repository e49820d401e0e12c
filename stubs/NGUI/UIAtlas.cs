// Stand-in for NGUI: a sprite atlas that can be pointed at another (replacement).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}
