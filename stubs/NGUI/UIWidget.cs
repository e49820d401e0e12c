// Stand-in for NGUI: the base of every drawn widget (colour, alpha, depth, size).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	// Size relative to the transform's scale; a plain widget fills its scale.
	public Vector2 relativeSize = Vector2.one;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public Transform cachedTransform { get { return transform; } }
}
