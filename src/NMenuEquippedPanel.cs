/*
 * Shows the hangar's equipped loadout as six item boxes: vehicle, weapon, three module slots and
 * paint. Callers fill or empty the boxes through the setters and ClearAllInventory, and report
 * selection changes by item info so the matching box can highlight itself. Opening resets every
 * box to unselected and plays an in animation; closing plays an out animation. Both transitions
 * finish only once the base menu agrees and the animation has stopped.
 */
using UnityEngine;

public class NMenuEquippedPanel : NMenu
{
	public NMenuHangar mMenuHangar;
	public NMenuItemBox mVehicleItemBox;
	public UISprite mVehicleBG;
	public NMenuItemBox mWeaponItemBox;
	public UISprite mWeaponBG;
	public NMenuItemBox mModuleItemBox1;
	public NMenuItemBox mModuleItemBox2;
	public NMenuItemBox mModuleItemBox3;
	public UISprite mModuleBG;
	public NMenuItemBox mPaintItemBox;
	public UISprite mPaintBG;

	public NMenuEquippedPanel()
	{
	}

	public override void NOpen()
	{
		// Selections are cleared on each open, so a highlight from the previous visit does not
		// linger.
		base.NOpen();

		mVehicleItemBox.SetSelectedState(false);
		mWeaponItemBox.SetSelectedState(false);
		mModuleItemBox1.SetSelectedState(false);
		mModuleItemBox2.SetSelectedState(false);
		mModuleItemBox3.SetSelectedState(false);
		mPaintItemBox.SetSelectedState(false);

		PlayAnimation("NMenuEquippedPanelIn");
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
		// The out animation starts before the base close so that IsReadyToFinishClosing sees it
		// playing and holds the menu open until it ends.
		PlayAnimation("NMenuEquippedPanelOut");
		base.InternalStartClosing();
	}

	public void SetVehicleItem(NInventoryItemProfile itemProfile)
	{
		mVehicleItemBox.SetInventoryItem(itemProfile);
	}

	public void SetWeaponItem(NInventoryItemProfile itemProfile)
	{
		mWeaponItemBox.SetInventoryItem(itemProfile);
	}

	public void SetModuleItem(NInventoryItemProfile itemProfile, int index)
	{
		// Module slots are numbered 1 to 3; any other index is ignored without error.
		if (index == 1) {
			mModuleItemBox1.SetInventoryItem(itemProfile);
		}
		else if (index == 2) {
			mModuleItemBox2.SetInventoryItem(itemProfile);
		}
		else if (index == 3) {
			mModuleItemBox3.SetInventoryItem(itemProfile);
		}
	}

	public void SetPaintItem(NInventoryItemProfile itemProfile)
	{
		mPaintItemBox.SetInventoryItem(itemProfile);
	}

	public void ClearAllInventory()
	{
		mVehicleItemBox.SetInventoryItem(null);
		mWeaponItemBox.SetInventoryItem(null);
		mModuleItemBox1.SetInventoryItem(null);
		mModuleItemBox2.SetInventoryItem(null);
		mModuleItemBox3.SetInventoryItem(null);
		mPaintItemBox.SetInventoryItem(null);
	}

	public void NotifyInventoryItemStateChange(NInventoryItemInfo itemInfo, bool isSelected)
	{
		// Compares item info by reference against each filled box in order and updates only the
		// first match, so if one item sits in two boxes only the earlier box changes. Empty boxes
		// are skipped, and an item shown nowhere changes nothing.
		if (mVehicleItemBox.ItemProfile != null && mVehicleItemBox.ItemProfile.ItemInfo == itemInfo) {
			mVehicleItemBox.SetSelectedState(isSelected);
		}
		else if (mWeaponItemBox.ItemProfile != null && mWeaponItemBox.ItemProfile.ItemInfo == itemInfo) {
			mWeaponItemBox.SetSelectedState(isSelected);
		}
		else if (mModuleItemBox1.ItemProfile != null && mModuleItemBox1.ItemProfile.ItemInfo == itemInfo) {
			mModuleItemBox1.SetSelectedState(isSelected);
		}
		else if (mModuleItemBox2.ItemProfile != null && mModuleItemBox2.ItemProfile.ItemInfo == itemInfo) {
			mModuleItemBox2.SetSelectedState(isSelected);
		}
		else if (mModuleItemBox3.ItemProfile != null && mModuleItemBox3.ItemProfile.ItemInfo == itemInfo) {
			mModuleItemBox3.SetSelectedState(isSelected);
		}
		else if (mPaintItemBox.ItemProfile != null && mPaintItemBox.ItemProfile.ItemInfo == itemInfo) {
			mPaintItemBox.SetSelectedState(isSelected);
		}
	}
}
