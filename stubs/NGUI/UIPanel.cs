// Stand-in for NGUI: a panel that draws the widgets under it, faded by its alpha.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}
