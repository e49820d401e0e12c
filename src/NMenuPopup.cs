/*
 * Two-button confirm/cancel popup. A caller registers itself and a message string with
 * SetCallbackMenu, and the popup animates in. Each button plays a sound and hands the stored
 * message back to the caller's cancel or confirm callback. An empty confirm label hides the
 * confirm button and centres the cancel button.
 */
using UnityEngine;

public class NMenuPopup : NMenu 
{
	public UILabel 		mLabelDescription;
	public UILabel 		mLabelCancel;
	public UILabel 		mLabelConfirm;
	public GameObject 	mCancelGO;
	public GameObject 	mConfirmGO;
	
	private NMenu 		mCallbackMenu;
	private string 		mMessage;
	
	public override void NOpen()
	{
		base.NOpen();
		animation.Play("NMenuPopupIn");
		
		// The confirm label must be set before NOpen for this check to see it. Only x is zeroed,
		// so the cancel button keeps its height and depth.
		if (mLabelConfirm.text == string.Empty) {
			NGUITools.SetActive(mConfirmGO, false);
			
			Vector3 localPos = mCancelGO.transform.localPosition;
			localPos.x = 0;
			mCancelGO.transform.localPosition = localPos;
		}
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
	
	public void OnButtonCancel()
	{
		NMenuManager.GetInstance().PlayMenuButtonCancel();
		
		// With no registered callback menu, the button only plays its sound; nothing here closes
		// the popup.
		if (mCallbackMenu != null) {
			mCallbackMenu.OnPopupCallbackCancel(mMessage);
		}
	}
	
	public void OnButtonConfirm()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		if (mCallbackMenu != null) {
			mCallbackMenu.OnPopupCallbackConfirm(mMessage);
		}
	}	
}
