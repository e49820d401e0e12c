/*
 * One equipment slot in the hangar. It shows its item profile's icon, or a placeholder label when
 * empty. Its background is yellow when selected, and otherwise depends on whether it holds an
 * item. Clicks are forwarded to the hangar menu.
 */
using UnityEngine;

public class NMenuItemBox : MonoBehaviour 
{
	public NInventoryManager.NInventoryGroupType mGroupType;
	public UISprite mBG;
	public UISprite mIcon;
	public UILabel mLabel;

	private NInventoryItemProfile mItemProfile;
	private bool mSelected;

	public NInventoryItemProfile ItemProfile
	{
		get {return mItemProfile;}
	}

	public void Refresh()
	{
		if (mItemProfile != null) {
			NGUITools.SetActive(mLabel.gameObject, false);
			NGUITools.SetActive(mIcon.gameObject, true);

			mIcon.spriteName = mItemProfile.ItemInfo.mIconName;
		}
		else {
			NGUITools.SetActive(mLabel.gameObject, true);
			NGUITools.SetActive(mIcon.gameObject, false);
			// Emptying a box also clears its selection, so an empty slot never shows yellow.
			mSelected = false;
		}

		if (mSelected) {
			mBG.color = Color.yellow;
		}
		else if (mItemProfile == null) {
			mBG.color = NMenuInventoryItem.mColorItemAvailable;
		}
		else {
			mBG.color = NMenuInventoryItem.mColorItemEquipped;
		}
	}

	public void SetInventoryItem(NInventoryItemProfile itemProfile)
	{
		mItemProfile = itemProfile;
		Refresh();
	}

	public void SetSelectedState(bool isSelected)
	{
		mSelected = isSelected;
		Refresh();
	}

	void OnClick()
	{
		// Looks up the hangar through the play menu on each click, and does nothing if it is not
		// found.
		NMenuHangar menuHangar = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay").GetChildMenu("NMenuHangar") as NMenuHangar;
		if (menuHangar != null) {
			menuHangar.OnMenuItemBoxClick(this);
		}
	}
}
