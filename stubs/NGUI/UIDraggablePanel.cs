// Stand-in for NGUI: a scrollable panel; keeps its scroll position (0..1 on each axis).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public Vector2 dragAmount;

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}
}
