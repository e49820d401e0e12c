// Stand-in for NGUI: lays its active children out in cells along one line.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
		Transform t = transform;
		int x = 0;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (!c.gameObject.activeSelf) continue;
			c.localPosition = new Vector3(cellWidth * x++, 0f, c.localPosition.z);
		}
	}
}
