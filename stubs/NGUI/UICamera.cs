// Stand-in for NGUI: the UI camera; its statics hold the touch being handled.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;
	public static Camera currentCamera;
}
