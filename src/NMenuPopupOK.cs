/*
 * Single-button acknowledgement popup. A caller registers itself and a message with
 * SetCallbackMenu, and pressing OK plays the confirm sound and returns that message through the
 * caller's OK callback. It uses the same in/out animations and finish checks as the two-button
 * popup.
 */
using UnityEngine;

public class NMenuPopupOK : NMenu 
{
	public UILabel 		mLabelDescription;
	public UILabel 		mLabelOK;
	
	private NMenu 		mCallbackMenu;
	private string 		mMessage;
	
	public override void NOpen()
	{
		base.NOpen();
		animation.Play("NMenuPopupIn");
	}	
	
	protected override bool IsReadyToFinishOpening()
	{
		if (base.IsReadyToFinishOpening()) {
			return !animation.isPlaying;
		}
		return false;
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		if (base.IsReadyToFinishClosing()) {
			return !animation.isPlaying;
		}	
		return false;
	}	
	
	protected override void InternalStartClosing()
	{
		animation.Play("NMenuPopupOut");
	
		base.InternalStartClosing();
	}
	
	public void SetCallbackMenu(NMenu callbackMenu, string msg)
	{
		mCallbackMenu = callbackMenu;
		mMessage = msg;
	}
	
	public void OnButtonOK()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		// With no callback menu registered, the press only plays a sound.
		if (mCallbackMenu != null) {
			mCallbackMenu.OnPopupCallbackOK(mMessage);
		}
	}		
}
