/*
 * Lists save slots in a grid. NOpen clears the old slots and hands this menu to the profile
 * manager, which can then create rows with AddProfileSlot and change them with UpdateProfileSlot.
 * Selecting a slot goes straight to the manager; deleting first opens a confirm popup whose
 * message carries the slot id, and the popup callbacks close the popup and refresh every row's
 * colours.
 */
using UnityEngine;
using System.Collections.Generic;

public class NMenuProfileSelect : NMenu 
{
	public UIGrid mGrid = null;
	private List<NMenuProfileSlot> mProfileSlots = null;
	public UIPanel mPanelAlpha = null;
	
	public override void NOpen()
	{
		base.NOpen();
		
		mPanelAlpha.alpha = 1.0f;
		PlayAnimation("OptionsPanelAnimationIn");
			
		// Create the list of profile slots
		ClearProfileSlots();
		// Slots are cleared before the manager is called, so rows from an earlier opening are not
		// duplicated.
		NAppProfile.GetInstance().PlayerProfileManager.CallbackToAddProfileSlots(this);	
	}

	public override void NClose()
	{
		// Clean up the list
		ClearProfileSlots();
		base.NClose();
	}
	
	protected override bool IsReadyToFinishOpening()
	{
		return base.IsReadyToFinishOpening() && ((this.animation == null) || !this.animation.isPlaying);
	}
	
	protected override bool IsReadyToFinishClosing()
	{
		return base.IsReadyToFinishClosing() && ((this.animation == null) || !this.animation.isPlaying);
	}
	
	protected override void InternalStartClosing()
	{
		PlayAnimation("OptionsPanelAnimationOut");
		base.InternalStartClosing();
	}

	public void ClearProfileSlots()
	{
		if(mProfileSlots !=null)
		{
			// Destroys from the end, removing each row from the list before destroying its
			// GameObject.
			while(mProfileSlots.Count>0)
			{
				GameObject slotObject = mProfileSlots[mProfileSlots.Count-1].gameObject;
				mProfileSlots.RemoveAt(mProfileSlots.Count-1);
				GameObject.Destroy(slotObject);
			}
			
			mProfileSlots.Clear();
		}
		
		// Always ends with a fresh empty list, which AddProfileSlot relies on for its count.
		mProfileSlots = new List<NMenuProfileSlot>();
	}
	
	public void AddProfileSlot(int slotIndex, string name, string date, bool bInUse, bool bCurrent)
	{
		// Create the card
		GameObject gameObject = Resources.Load("Prefab/NMenu/ProfileSelect/PFNMenuProfileSlot") as GameObject;
		// The name uses the count before the add, so the first slot is "ProfileSlot0".
		gameObject.name = "ProfileSlot" + mProfileSlots.Count;
		gameObject = GameObject.Instantiate(gameObject) as GameObject;
		NMenuProfileSlot slot = gameObject.GetComponent<NMenuProfileSlot>();
		mProfileSlots.Add(slot);
			
		// Add it to the grid
		slot.transform.parent = mGrid.transform;
		slot.transform.localPosition = new Vector3(0.0f,0.0f,-2.0f);
		slot.transform.localRotation = Quaternion.identity;
		slot.transform.localScale = Vector3.one;
		// Reposition is called after parenting so the grid lays out the new child.
		mGrid.Reposition();

		// Setup the selection
		slot.mMenuProfileSelect = this;
		slot.SetSlotInfo(slotIndex, name, date, bInUse, bCurrent);
	}
	
	public void UpdateProfileSlot(int slotIndex, string name, string date, bool enableDelete, bool bCurrent)
	{
		// slotIndex is used as a list position; out-of-range indices are ignored.
		if(slotIndex >= 0 && slotIndex < mProfileSlots.Count )
		{
			mProfileSlots[slotIndex].SetSlotInfo(slotIndex, name, date, enableDelete, bCurrent);
		}
	}
	
	public void NotifyProfileNotMatchWithSocial()
	{
		Debug.Log("Selected profile does not match with logged in Social profile");
		NMenuPopupOK popup = GetChildMenu("NMenuProfileMismatchPopup") as NMenuPopupOK;
		popup.SetCallbackMenu(this, "mismatch");
		popup.mLabelDescription.text = NAppProfile.GetInstance().Localize.GetText("profileMisMatch");
		popup.mLabelOK.text = "Ok";
		OpenChildMenu("NMenuProfileMismatchPopup", true);
	}	
	
	// Button Callbacks
	// =================================================
	public void OnProfileSelect(int slotID)
	{
		// Play the sound
		NMenuManager.GetInstance().PlayMenuButtonConfirm();

		// Update this last profile index
		NAppProfile.GetInstance().PlayerProfileManager.UserSeletsProfileSlot(slotID, this);
	}
		
	public void OnProfileDelete(int slotID)
	{
		// Play the sound
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		// Ask the user if he/she wants to delete this profile
		NMenuPopup popup = GetChildMenu("NMenuProfileDeletePopup") as NMenuPopup;
		// The slot id travels as the popup's message string and is parsed back in
		// OnPopupCallbackConfirm.
		popup.SetCallbackMenu(this, slotID.ToString());
		popup.mLabelDescription.text = NAppProfile.GetInstance().Localize.GetText("profileDelete");
		popup.mLabelCancel.text = "No";
		popup.mLabelConfirm.text = "Yes";
		OpenChildMenu("NMenuProfileDeletePopup", true);
	}
	
	public override void OnPopupCallbackOK(string msg)
	{
		CloseChildMenu("NMenuProfileMismatchPopup");
		RefreshSlots();
		
	}
	
	public override void OnPopupCallbackCancel(string msg)
	{
		Debug.Log("OnPopupCallbackCancel()");
		
		CloseChildMenu("NMenuProfileDeletePopup");
		RefreshSlots();
		
	}
	
	public override void OnPopupCallbackConfirm(string msg)
	{
		Debug.Log("OnPopupCallbackConfirm()");

		// Check for delete
		int slotNumber = int.Parse(msg);
		if(slotNumber >= 0)
		{
			NAppProfile.GetInstance().PlayerProfileManager.UserDeletesProfileSlot(slotNumber, this);
		}			
							
		CloseChildMenu("NMenuProfileDeletePopup");
		RefreshSlots();
	}
	
	private void RefreshSlots()
	{
		int count = mProfileSlots.Count;
		for(int i = 0; i < count; ++i)
		{
			NMenuProfileSlot slot = this.mProfileSlots[i];
			// Each row reapplies its colours from its own stored flags.
			slot.RefreshColors();
		}
	}
}
