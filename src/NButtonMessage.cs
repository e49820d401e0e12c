/*
 * Forwards a press event to a named method on a target object and tints up to two sprites, yellow
 * while pressed and white when released. An empty method name makes presses do nothing, not even
 * tinting.
 */
using UnityEngine;

public class NButtonMessage : MonoBehaviour
{
	public	GameObject mTarget;
	public	bool mPressed;
	public	string mPressFunction;
	
	public	UISprite mSprite1;
	public	UISprite mSprite2;

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (string.IsNullOrEmpty(mPressFunction)) {
				return;
			}
			
			if (mTarget == null) {
				// A missing target falls back to this object, so the message goes to its own
				// components.
				mTarget = gameObject;
			}
				
			mPressed = isPressed;
			
			if (mSprite1 != null) {
				SetSpriteColor(mSprite1);
			}
	
			if (mSprite2 != null) {
				SetSpriteColor(mSprite2);
			}
			
			// DontRequireReceiver silently ignores a name with no matching method; the pressing
			// object is passed as the argument.
			mTarget.SendMessage(mPressFunction, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void SetSpriteColor(UISprite sprite)
	{
		if (mPressed) {
			sprite.color = Color.yellow;
		}
		else {
			sprite.color = Color.white;
		}
	}
}
