/*
 * Component that only exposes an icon sprite reference for other code to set; it has no behaviour
 * of its own.
 */
using UnityEngine;

public class NMenuInvDragItem : MonoBehaviour 
{
	public UISprite mSpriteIcon;
}
