// Stand-in for NGUI: a bitmap font that can be pointed at another (replacement).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}
