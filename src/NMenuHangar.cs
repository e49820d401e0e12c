/*
 * Drives the hangar screen, where the player browses vehicles, weapons, modules and paints, buys
 * and upgrades them with unused EJ, and equips them on the vehicle shown. NOpen fills the vehicles
 * panel and then picks the vehicle manager for the profile's active vehicle. That switch refills
 * the equipped panel and the weapon, module and paint panels from what that vehicle can equip.
 * Item clicks go through SetActiveInventoryitem, which keeps a single selected item, moves to the
 * item's group panel and switches the vehicle when a vehicle is picked. Item widgets are pooled in
 * mInventoryItems, and too little EJ opens a shared popup whose confirm and cancel callbacks come
 * back here.
 */
using System.Collections.Generic;

using UnityEngine;

using NTouchState = NInput.NTouchState;
using NInventoryGroupType = NInventoryManager.NInventoryGroupType;

public class NMenuHangar : NMenu
{
	#region Member Variables
	public Camera uiCamera;

	/// <summary>
	/// Vehicle views to choose from; GetVehicleManager matches a manager's MenuName against a
	/// vehicle's unique name, so each manager's menu name must equal the vehicle name it shows.
	/// </summary>
	public List<NVehicleManager> mVehicleManagers;
	/// <summary>
	/// The vehicle view on screen. NClose sets it to null, and NOpen or a vehicle click sets it
	/// again. ActiveVehicleInfo and ActiveVehicleProfile are both read through it.
	/// </summary>
	private NVehicleManager mActiveVehicleManager;
	
	/// <summary>
	/// One panel per inventory group, mapped by GetInventoryPanel; each panel's mItemGroupType
	/// decides which catalog group PopulatePanels looks names up in.
	/// </summary>
	public NMenuInventoryPanel mInventoryPanelVehicles;
	public NMenuInventoryPanel mInventoryPanelWeapons;
	public NMenuInventoryPanel mInventoryPanelModules;
	public NMenuInventoryPanel mInventoryPanelPaint;

	/// <summary>
	/// The panel on screen. NClose does not reset it, so reopening the hangar returns to the last
	/// panel, with vehicles as the default the first time.
	/// </summary>
	private NMenuInventoryPanel mActiveInventoryPanel;
	public NMenuEquippedPanel mEquippedPanel;
	public NMenuInfoPanel mInfoPanel;
	/// <summary>
	/// Parent given to returned pool items, taking them out of any panel grid.
	/// </summary>
	public Transform mNullTransform;

	/// <summary>
	/// The one selected item; SetActiveInventoryitem changes it so panel highlights stay in step,
	/// while NOpen clears it directly.
	/// </summary>
	private NMenuInventoryItem mActiveInventoryItem;
	/// <summary>
	/// Pool of item widgets; nothing here removes entries, and GetFreeInventoryItem reuses any
	/// whose InUse is false before creating a new one.
	/// </summary>
	private List<NMenuInventoryItem> mInventoryItems = new List<NMenuInventoryItem>();
    /// <summary>
    /// Touch rotator, pointed at each vehicle manager that SwitchActiveVehicleManager makes active.
    /// </summary>
    public NMenuVehicleTouchRotator mRotator;
	#endregion

	#region NCapabilities
	#endregion
	
	#region Properties
	/// <summary>
	/// Catalog info for the shown vehicle, looked up by name in the inventory manager. It can be
	/// non-null while ActiveVehicleProfile is null, and ClearPreviewSkin relies on that case.
	/// </summary>
	private NInventoryVehicleInfo ActiveVehicleInfo 
	{
		get
		{
			if (mActiveVehicleManager != null)
			{
				return NInventoryManager.GetInstance().GetItemInfo(
					NInventoryGroupType.NINVENTORY_GROUP_VEHICLE, mActiveVehicleManager.VehicleName) as NInventoryVehicleInfo;
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// The player's inventory entry for the shown vehicle; null when no vehicle is shown or the
	/// inventory holds nothing under that name.
	/// </summary>
	private NInventoryVehicleProfile ActiveVehicleProfile 
	{
		get
		{
			if (mActiveVehicleManager != null)
			{
				return NAppProfile.GetInstance().ActivePlayerProfile.GetItemFromInventory(
					mActiveVehicleManager.VehicleName) as NInventoryVehicleProfile;
			}
			
			return null;
		}
	}
	#endregion
	
	#region Methods
	public override void NOpen()
	{
		base.NOpen();
		
		// Populate items
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleProfile vehicleProfile = playerProfile.ActiveVehicleProfile;
		// With no active vehicle profile nothing is filled and no panel opens, though the base
		// menu is already open.
		if (vehicleProfile == null)
		{
			Debug.LogError("Unable to get playerProfile.ActiveVehicleProfile");
			return;
		}
		
			// Vehicles are listed from every catalog vehicle name; the vehicle switch after it
			// then fills the equipped panel and the other three panels for that vehicle.
			PopulatePanels(playerProfile, mInventoryPanelVehicles, 
				NInventoryManager.GetInstance().GetVehicleNames());
			SwitchActiveVehicleManager(vehicleProfile.ItemInfo.UniqueName);
		
		if (mActiveInventoryPanel == null)
		{
			// Show vehicles panel by default
			mActiveInventoryPanel = mInventoryPanelVehicles;
		}
		
		// Only the remembered panel stays open: it is opened here and each of the other panels is
		// closed below.
		OpenChildMenu(mActiveInventoryPanel.MenuName, false);
		
		if (mActiveInventoryPanel != mInventoryPanelVehicles)
		{
			mInventoryPanelVehicles.NClose();
		}
		if (mActiveInventoryPanel != mInventoryPanelWeapons)
		{
			mInventoryPanelWeapons.NClose();
		}
		if (mActiveInventoryPanel != mInventoryPanelModules)
		{
			mInventoryPanelModules.NClose();
		}
		if (mActiveInventoryPanel != mInventoryPanelPaint)
		{
			mInventoryPanelPaint.NClose();
		}
		
		// The selection is dropped on every open, so the info panel starts closed and no item is
		// highlighted.
		mInfoPanel.NClose();
		mActiveInventoryItem = null;
		
		OpenChildMenu(mEquippedPanel.MenuName, false);
	}
	
	public override void NClose()
	{
		// All panels are emptied and the vehicle view is dropped before the base close.
		// mActiveInventoryPanel is kept for the next NOpen.
		CleanUpInventoryItems();
		mActiveVehicleManager = null;
		
		base.NClose();
	}
	
	//*** Panel management
	public void OnVehiclesClick()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		// No ownership check here, so any vehicle can be browsed from this panel.
		ActivateInventoryPanel(mInventoryPanelVehicles, true);
	}
	
	public void OnWeaponsClick()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		// If no vehicle is shown, or the shown one is not in the player's inventory, switch back
		// to the player's active vehicle first. The weapons list then matches that vehicle. The
		// modules and paint buttons and item box clicks use the same guard.
		if (mActiveVehicleManager == null || playerProfile.GetItemFromInventory(
			mActiveVehicleManager.VehicleName) == null)
		{
			if (playerProfile.ActiveVehicleProfile != null)
			{
				SwitchActiveVehicleManager(playerProfile.ActiveVehicleProfile.ItemInfo.UniqueName);
			}
		}
		
		ActivateInventoryPanel(mInventoryPanelWeapons, true);
	}
	
	public void OnModulesClick()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		if (mActiveVehicleManager == null || playerProfile.GetItemFromInventory(
			mActiveVehicleManager.VehicleName) == null)
		{
			if (playerProfile.ActiveVehicleProfile != null)
			{
				SwitchActiveVehicleManager(playerProfile.ActiveVehicleProfile.ItemInfo.UniqueName);
			}
		}
		
		ActivateInventoryPanel(mInventoryPanelModules, true);
	}
	
	public void OnPaintClick()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		if (mActiveVehicleManager == null || playerProfile.GetItemFromInventory(
			mActiveVehicleManager.VehicleName) == null)
		{
			if (playerProfile.ActiveVehicleProfile != null)
			{
				SwitchActiveVehicleManager(playerProfile.ActiveVehicleProfile.ItemInfo.UniqueName);
			}
		}
		
		ActivateInventoryPanel(mInventoryPanelPaint, true);
	}
	
	/// <summary>
	/// Shows one panel and closes the rest. With bResetInfoPanel it also restores the equipped skin
	/// over any preview, closes the info panel and drops the selection. SetActiveInventoryitem
	/// passes false because it is in the middle of selecting an item and must keep it.
	/// </summary>
	private void ActivateInventoryPanel(NMenuInventoryPanel inventoryPanel, bool bResetInfoPanel)
	{
		if (bResetInfoPanel)
		{
			// Reset any preview skin
			ClearPreviewSkin();
			
			if (mInfoPanel.IsMenuOpened || mInfoPanel.IsMenuOpening)
			{
				CloseChildMenu(mInfoPanel.MenuName);
			}
			
			SetActiveInventoryitem(null);
		}

		// Clicking the tab of the panel already active only performs the reset above.
		if (mActiveInventoryPanel != inventoryPanel)
		{
			if (mActiveInventoryPanel != null)
			{
				CloseChildMenu(mActiveInventoryPanel.MenuName);
			}
		
			if (mInventoryPanelVehicles != inventoryPanel)
			{
				CloseChildMenu(mInventoryPanelVehicles.MenuName);
			}
			if (mInventoryPanelWeapons != inventoryPanel)
			{
				CloseChildMenu(mInventoryPanelWeapons.MenuName);
			}
			if (mInventoryPanelModules != inventoryPanel)
			{
				CloseChildMenu(mInventoryPanelModules.MenuName);
			}
			if (mInventoryPanelPaint != inventoryPanel)
			{
				CloseChildMenu(mInventoryPanelPaint.MenuName);
			}

			mActiveInventoryPanel = inventoryPanel;
			// A null panel leaves all four closed.
			if (mActiveInventoryPanel != null)
			{
				OpenChildMenu(mActiveInventoryPanel.MenuName, false);
			}
		}
	}
	
	/// <summary>
	/// Closes the current vehicle view when the name differs, then finds and opens the view for
	/// vehicleName, points the rotator at it and rebuilds the equipped panel and the equippable
	/// lists. With the same name the view is kept and only the rebuild runs. If no manager matches,
	/// mActiveVehicleManager stays null and nothing is repopulated.
	/// </summary>
	private void SwitchActiveVehicleManager(string vehicleName)
	{
		if (mActiveVehicleManager != null && mActiveVehicleManager.VehicleName != vehicleName)
		{
			CloseChildMenu(mActiveVehicleManager.MenuName);
			mActiveVehicleManager = null;
		}
		
		if (mActiveVehicleManager == null)
		{
			mActiveVehicleManager = GetVehicleManager(vehicleName);
			Debug.Log("Testing 1!: " + vehicleName);
		}

		if (mActiveVehicleManager != null)
		{
			NMenu childMenu = GetChildMenu(mActiveVehicleManager.MenuName);
			// Opened only when not already opened or opening, so repeat calls for the same vehicle
			// leave an open view as it is.
			if (childMenu != null && !childMenu.IsMenuOpened && !childMenu.IsMenuOpening)
			{
				Debug.Log("Testing 2!");
				OpenChildMenu(childMenu.MenuName, false);
			}
			
			Debug.Log("Testing 3!");
			mRotator.mActiveVehicleManager = mActiveVehicleManager;
			PopulateEquippedPanelAndVehicleManager(mActiveVehicleManager);
		}
	}
	
	private NVehicleManager GetVehicleManager(string vehicleName)
	{
		// Linear search on MenuName; the first match wins, and null means no manager for that
		// name.
		int count = mVehicleManagers.Count;
		for (int i = 0; i < count; ++i)
		{
			if (mVehicleManagers[i].MenuName == vehicleName)
			{
				return mVehicleManagers[i];
			}
		}
		
		return null;
	}
	//* End Panel Management
	
	//*** Item/List management
	private NMenuInventoryItem GetFreeInventoryItem()
	{
		// Reuses the first pooled item whose InUse is false and shows its GameObject again.
		// Otherwise it loads the item prefab from Resources, instantiates it and appends it to the
		// pool.
		int count = mInventoryItems.Count;
		for (int i = 0; i < count; ++i)
		{
			if (mInventoryItems[i].InUse == false)
			{
				NGUITools.SetActive(mInventoryItems[i].gameObject, true);
				return mInventoryItems[i];
			}
		}
		
		GameObject prefabObj = Resources.Load("Prefab/NMenu/Hangar/PFHangarInventoryItem") as GameObject;
		GameObject newInventoryItemObj = Instantiate(prefabObj) as GameObject;
		NMenuInventoryItem newInventoryItem = newInventoryItemObj.GetComponent<NMenuInventoryItem>();
		mInventoryItems.Add(newInventoryItem);

		return newInventoryItem;
	}
	
	private void CleanUpInventoryItems()
	{
		// Clear panel UI
		mInventoryPanelVehicles.ClearAllInventory();
		mInventoryPanelWeapons.ClearAllInventory();
		mInventoryPanelModules.ClearAllInventory();
		mInventoryPanelPaint.ClearAllInventory();
		mEquippedPanel.ClearAllInventory();

		// Warn about UI items that are still in use
		if (mInventoryItems != null)
		{
			// Once every panel is cleared, any pooled item still flagged InUse is only logged, not
			// forced free.
			int count = mInventoryItems.Count;
			for (int i = 0; i < count; ++i)
			{
				if (mInventoryItems[i].InUse)
				{
					Debug.LogWarning("Inventory item " + mInventoryItems[i].ItemInfo.UniqueName + 
						" is still in use after clean up.");
				}
			}
		}
	}

	private void PopulatePanels(NPlayerProfile playerProfile, NMenuInventoryPanel invPanel, List<string> itemList)
	{
		// Empties the panel, then for each name looks up catalog info in the panel's own group and
		// attaches a pooled item holding that info and the player's inventory entry for the name,
		// if any. Names with no info are logged and skipped, so a panel can show fewer items than
		// the list holds.
		invPanel.ClearAllInventory();
		
		int count = itemList.Count;
		for (int i = 0; i < count; ++i)
		{
			NInventoryItemInfo itemInfo = NInventoryManager.GetInstance().GetItemInfo(invPanel.mItemGroupType, itemList[i]);
			if (itemInfo == null)
			{
				Debug.LogError("Unable to get NInventoryItemInfo for " + itemList[i]);
				continue;
			}
			
			NMenuInventoryItem inventoryItem = GetFreeInventoryItem();
			inventoryItem.ActivateItem(itemInfo, playerProfile.GetItemFromInventory(itemList[i]));
			// The callback is given as a method name string, so it must keep matching
			// OnInventoryItemClickCallback.
			inventoryItem.SetItemCallback(this.gameObject, "OnInventoryItemClickCallback");
			invPanel.AttachInventoryItemToGrid(inventoryItem);
		}
	}
	
	/// <summary>
	/// Refreshes the equipped panel and the vehicle view from the player's profile, then rebuilds
	/// the weapon, module and paint panels from what that vehicle can equip. Without an inventory
	/// entry for the vehicle nothing runs, so browsing an unowned vehicle leaves those panels as
	/// they were. The only caller here passes mActiveVehicleManager, which the skin and module
	/// calls use directly.
	/// </summary>
	public void PopulateEquippedPanelAndVehicleManager(NVehicleManager vehicleManager)
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleInfo vehicleInfo = null;
		NInventoryVehicleProfile vehicleProfile = playerProfile.GetItemFromInventory(
			vehicleManager.VehicleName) as NInventoryVehicleProfile;

		if (vehicleProfile != null)
		{
			mEquippedPanel.ClearAllInventory();
			mEquippedPanel.SetVehicleItem(vehicleProfile);
			// The equipped panel shows the weapon in slot 1.
			mEquippedPanel.SetWeaponItem(vehicleProfile.GetEquippedWeaponAt(1));
			
			NInventorySkinProfile skinProfile = vehicleProfile.EquippedSkin;

			// Could be null
			if(skinProfile != null)
			{
				mActiveVehicleManager.SetSkinProfile(skinProfile.SkinInfo, vehicleProfile);
			}
			// Set the skin profile on mEquippedPanel
			mEquippedPanel.SetPaintItem(skinProfile);

			// ensure that individual, non-global values are correct
			playerProfile.RefreshEquippedModulesFromVehicle(mActiveVehicleManager.VehicleName);

			// Module slots are 1-based: with NumEquippedModules = 3, indices 1, 2 and 3 are
			// visited. Empty slots still update their panel entry, but only filled ones are sent
			// to the vehicle view.
			int numEquippedModules = vehicleProfile.NumEquippedModules;
			for (int moduleIndex = 1; moduleIndex <= numEquippedModules; ++moduleIndex)
			{
				NInventoryModuleProfile moduleProfile = vehicleProfile.GetEquippedModuleAt(moduleIndex);
				
				mEquippedPanel.SetModuleItem(moduleProfile, moduleIndex);
				if (moduleProfile != null)
				{
					mActiveVehicleManager.SetModuleProfile(moduleProfile, vehicleProfile);
				}
			}
			
			
			vehicleInfo = vehicleProfile.VehicleInfo;
			// Equippable lists come from the vehicle's catalog info, so switching vehicles changes
			// which weapons, modules and paints are offered.
			PopulatePanels(playerProfile, mInventoryPanelWeapons, vehicleInfo.GetEquippableWeapons());
			PopulatePanels(playerProfile, mInventoryPanelModules, vehicleInfo.GetEquippableModules());
			PopulatePanels(playerProfile, mInventoryPanelPaint, vehicleInfo.GetEquippableSkins());
		}
	}
	
	public void ReturnMenuInventoryItem(NMenuInventoryItem item)
	{
		// Deactivates the item, reparents it under mNullTransform and hides it;
		// GetFreeInventoryItem shows the GameObject again when it reuses the item. Null is
		// ignored.
		if (item != null)
		{
			item.DeactivateItem();
			item.transform.parent = mNullTransform;
			NGUITools.SetActive(item.gameObject, false);
		}
	}

	/// <summary>
	/// Moves the single selection. It unhighlights the old item in the active and equipped panels
	/// and clears the info panel's item, then highlights the new one. Picking a vehicle switches
	/// the shown vehicle, and an item from another group switches to its panel. Passing null only
	/// clears.
	/// </summary>
	private void SetActiveInventoryitem(NMenuInventoryItem inventoryItem)
	{
		if (mActiveInventoryItem != null)
		{
			// The preview skin survives reselecting the same item; any other change, including
			// null, restores the equipped skin.
			if (inventoryItem != mActiveInventoryItem)
			{
				// Reset preview skin
				ClearPreviewSkin();
			}

			// The old item is unhighlighted in mActiveInventoryPanel before any panel switch
			// below, since that is the panel showing it.
			if (mActiveInventoryPanel != null)
			{
				mActiveInventoryPanel.NotifyInventoryItemStateChange(mActiveInventoryItem.ItemInfo, false);
			}
			
			mEquippedPanel.NotifyInventoryItemStateChange(mActiveInventoryItem.ItemInfo, false);
			mActiveInventoryItem.SetSelectedState(false);
			mInfoPanel.ItemInfo = null;
		}
		
		mActiveInventoryItem = inventoryItem;
		if (mActiveInventoryItem != null)
		{
			mActiveInventoryItem.SetSelectedState(true);
			if (mActiveInventoryItem.ItemInfo.GroupType == NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
			{
				SwitchActiveVehicleManager(mActiveInventoryItem.ItemInfo.UniqueName);
			}
			
			NMenuInventoryPanel inventoryPanel = GetInventoryPanel(mActiveInventoryItem.ItemInfo.GroupType);
			if (inventoryPanel != null && inventoryPanel != mActiveInventoryPanel)
			{
				// false keeps the item just selected and its info panel; a reset here would clear
				// the selection being made.
				ActivateInventoryPanel(inventoryPanel, false);
			}
			
			// Both panels are told after the switch, so the highlight goes to the item's own group
			// panel.
			mActiveInventoryPanel.NotifyInventoryItemStateChange(mActiveInventoryItem.ItemInfo, true);
			mEquippedPanel.NotifyInventoryItemStateChange(mActiveInventoryItem.ItemInfo, true);
		}
	}
	//* End Item/List management
	
	private NMenuInventoryItem AddItemToInventoryPanel(NInventoryItemProfile itemProfile)
	{
		return null;
	}
	
	private void RemoveItemFromInventoryPanel(NInventoryItemInfo itemInfo)
	{
	}
	
	/// <summary>
	/// A vehicle becomes the one flown; a weapon, module or paint goes on the shown, owned vehicle
	/// (weapons and modules in the first free slot) and shows on the model and the equipped panel.
	/// </summary>
	private void EquipItem(NInventoryItemProfile itemProfile)
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleProfile vehicleProfile = ActiveVehicleProfile;
		NInventoryGroupType groupType = itemProfile.ItemInfo.GroupType;
		
		if (groupType == NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
		{
			// The view switches only when the profile accepts the new active vehicle.
			if (playerProfile.SetActiveVehicleProfile(itemProfile.ItemInfo.UniqueName))
			{
				SwitchActiveVehicleManager(itemProfile.ItemInfo.UniqueName);
			}
		}
		else if (vehicleProfile != null && groupType == NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
		{
			NInventoryWeaponProfile weaponProfile = itemProfile as NInventoryWeaponProfile;
			// The slot from GetEmptyWeaponSlot goes straight to EquipWeaponAt; the view and the
			// equipped panel change only when that call reports success.
			if (vehicleProfile.EquipWeaponAt(vehicleProfile.GetEmptyWeaponSlot(), weaponProfile))
			{
				mActiveVehicleManager.SetWeaponProfile(weaponProfile, vehicleProfile);
				mEquippedPanel.SetWeaponItem(weaponProfile);
			}
		}
		else if (vehicleProfile != null && groupType == NInventoryGroupType.NINVENTORY_GROUP_MODULE)
		{
			// The module index is kept so the equipped panel updates the same slot that was
			// filled.
			int index = vehicleProfile.GetFreeModuleIndex();
			if (vehicleProfile.EquipModuleAt(index, itemProfile as NInventoryModuleProfile))
			{
				mActiveVehicleManager.SetModuleProfile(itemProfile as NInventoryModuleProfile, vehicleProfile);
				mEquippedPanel.SetModuleItem(itemProfile, index);
			}
		}
		else if (vehicleProfile != null && groupType == NInventoryGroupType.NINVENTORY_GROUP_SKIN)
		{
			if (vehicleProfile.EquipSkin(itemProfile as NInventorySkinProfile))
			{
				mActiveVehicleManager.SetSkinProfile(itemProfile.ItemInfo as NInventorySkinInfo, vehicleProfile);
				mEquippedPanel.SetPaintItem(itemProfile);
			}
		}
		
		// Refreshed in every case, including a failed equip, so item states on the panel follow
		// the profile.
		if (mActiveInventoryPanel != null)
		{
			mActiveInventoryPanel.Refresh();
		}
	}
	//* End Item/List management
	
	public void OnInfoPanelUpgradeButtonClick()
	{
		if (mActiveInventoryItem == null)
		{
			return;
		}

		// Only upgrades the owned item the info panel is showing, and only while its CurrentValue
		// is below MaxValue.
		if (mInfoPanel.ItemInfo == mActiveInventoryItem.ItemInfo && mActiveInventoryItem.ItemProfile != null)
		{
			NInventoryItemProfile itemProfile = mActiveInventoryItem.ItemProfile;
			int currentValue = itemProfile.CurrentValue;
			int maxValue = itemProfile.ItemInfo.MaxValue;
			
			if (currentValue < maxValue)
			{
				// Check ej
				NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
				int playerEJUnused = playerProfile.PlayerEJUnused;
				// The cost depends on the level before the upgrade; at CurrentValue 2 the price is
				// GetUpgradeCost(2), read before IncrementValue raises it.
				int upgradeCost = mActiveInventoryItem.ItemInfo.GetUpgradeCost(currentValue);
				
				// A balance equal to the cost is enough, and EJ is taken only after IncrementValue
				// succeeds, so a refused increment costs nothing.
				if (playerEJUnused >= upgradeCost)
				{
					if (itemProfile.IncrementValue())
					{
						NMenuManager.GetInstance().PlayMenuButtonConfirm();
						
						// Remove the ej
						playerProfile.DecrementEJUnused(upgradeCost);
						playerProfile.AddEJUsed(upgradeCost);
						
						// Update values
						mActiveInventoryItem.Refresh(itemProfile);
						mInfoPanel.Populate(mActiveInventoryItem.ItemInfo, mActiveInventoryItem.ItemProfile);
						
						// The play menu shows the player's EJ, so it is refreshed after every
						// spend.
						NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
						menuPlay.RefreshPlayerProfile();

						// The weapon achievement fires when this upgrade brings the value exactly
						// to MaxValue.
						if (itemProfile.ItemInfo.GroupType == NInventoryGroupType.NINVENTORY_GROUP_WEAPON &&
						    itemProfile.CurrentValue == itemProfile.ItemInfo.MaxValue)
						{
							playerProfile.AchievementsProfile.MarkAsAchieved("maximumDamage", true, true);
						}
					}
				}
				else
				{
					// Too little EJ opens the shared popup, which hides the hangar views until it
					// is cancelled.
					ShowPopup();
				}
			}
		}
	}
	
	public void OnInfoPanelPreviewButtonClick()
	{
		if (mActiveInventoryItem == null)
		{
			return;
		}
		
		// Previews only the paint item the info panel shows, and only when it is unowned or not
		// equipped. The skin goes on the view without changing the profile, and ClearPreviewSkin
		// later puts the equipped skin back.
		if (mInfoPanel.ItemInfo == mActiveInventoryItem.ItemInfo &&
		    mInfoPanel.ItemInfo.GroupType == NInventoryGroupType.NINVENTORY_GROUP_SKIN)
		{
			NInventoryItemProfile itemProfile = mActiveInventoryItem.ItemProfile;
			NInventoryItemInfo itemInfo = mActiveInventoryItem.ItemInfo;

			if (itemProfile == null || !itemProfile.Equipped)
			{
				NMenuManager.GetInstance().PlayMenuButtonConfirm();
			
				NInventoryVehicleInfo vehicleInfo = ActiveVehicleInfo;
				// Needs a shown vehicle; the profile passed is null when the player does not own
				// that vehicle.
				if (vehicleInfo != null)
				{
					mActiveVehicleManager.SetSkinProfile(itemInfo as NInventorySkinInfo, ActiveVehicleProfile);
				}
			}
		}
	}
	
	/// <summary>
	/// Restores the view to the owned vehicle's equipped skin, or for an unowned vehicle to its
	/// catalog default skin. An owned vehicle with no equipped skin keeps whatever is shown.
	/// </summary>
	public void ClearPreviewSkin()
	{
		// Set it back to the actual
		NInventoryVehicleProfile activeVehicleProfile = ActiveVehicleProfile;
		if (activeVehicleProfile != null)
		{
			NInventorySkinProfile equippedSkin = activeVehicleProfile.EquippedSkin;
			if (equippedSkin != null)
			{
				mActiveVehicleManager.SetSkinProfile(equippedSkin.SkinInfo, activeVehicleProfile);
			}
		}
		else if (ActiveVehicleInfo != null)
		{
			// no active vehicle profile, use default skin
			NInventorySkinInfo skinInfo = NInventoryManager.GetInstance().GetSkin(ActiveVehicleInfo.DefaultSkinName);
			
			if (skinInfo != null)
			{
				mActiveVehicleManager.SetSkinProfile(skinInfo, null);
			}
		}
	}
	
	public override void OnPopupCallbackConfirm(string msg)
	{
		// This tag is set by ShowPopup; confirm sends the player to the store through the play
		// menu.
		if(msg == "nomoney")
		{
			NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
			menuPlay.OpenStoreMenu();
		}
	}
	
	public override void OnPopupCallbackCancel(string msg)
	{
		// Undoes ShowPopup. It reopens the vehicle view, the active panel and the equipped panel,
		// plus the info panel refilled with the item if one is selected, then closes the popup.
		if(msg == "nomoney")
		{
			if (mActiveVehicleManager != null)
			{
				OpenChildMenu(mActiveVehicleManager.MenuName, false);
			}
			if (mActiveInventoryPanel != null)
			{
				OpenChildMenu(mActiveInventoryPanel.MenuName, false);
			}
			
			OpenChildMenu(mEquippedPanel.MenuName, false);
			
			if (mActiveInventoryItem != null)
			{
				OpenChildMenu(mInfoPanel.MenuName, false);
				mInfoPanel.Populate(mActiveInventoryItem.ItemInfo, mActiveInventoryItem.ItemProfile);
			}
			
			NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
			menuPlay.CloseChildMenu("NMenuPopup");
		}
	}
	
	private void UnequipModule(NInventoryItemProfile itemProfile)
	{
		// Looks up the module's 1-based slot on the shown vehicle; an index of 0 or less means it
		// is not equipped there and nothing changes besides the sound. The view gets a null module
		// profile while the panel clears that slot.
		NMenuManager.GetInstance().PlayMenuButtonCancel();

		NInventoryVehicleProfile vehicleProfile = ActiveVehicleProfile;
		int index = vehicleProfile.GetEquippedModuleIndex(itemProfile as NInventoryModuleProfile);
		
		if (index > 0)
		{
			vehicleProfile.UnequipModuleAt(index);
			
			mActiveVehicleManager.SetModuleProfile(null, vehicleProfile);
			mEquippedPanel.SetModuleItem(null, index);
		}
	}
	
	private void SetActiveAndOpenInfoPanel(NMenuInventoryItem inventoryItem)
	{
		// Selects the item, then opens the info panel if it is closed or closing and fills it. A
		// null selection leaves the info panel as it is.
		SetActiveInventoryitem(inventoryItem);
		
		if (mActiveInventoryItem != null && mActiveInventoryItem.ItemInfo != null)
		{
			if (mInfoPanel.IsMenuClosing || mInfoPanel.IsMenuClosed)
			{
				OpenChildMenu(mInfoPanel.MenuName, false);
			}
			
			mInfoPanel.Populate(mActiveInventoryItem.ItemInfo, mActiveInventoryItem.ItemProfile);
		}
	}
	
	public void OnInventoryItemClickCallback(GameObject callingObject)
	{
		// Click target named in PopulatePanels. callingObject must carry an NMenuInventoryItem; if
		// it does not, only the sound plays.
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NMenuInventoryItem menuItem = callingObject.GetComponent<NMenuInventoryItem>();
		if (menuItem != null)
		{
			SetActiveAndOpenInfoPanel(menuItem);
		}
	}
	
	private NMenuInventoryPanel GetInventoryPanel(NInventoryGroupType groupType)
	{
		// Maps a group to its panel; any other group gives null, which callers treat as no panel
		// to switch to.
		if (groupType == NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
		{
			return mInventoryPanelVehicles;
		}
		else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
		{
			return mInventoryPanelWeapons;
		}
		else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_MODULE)
		{
			return mInventoryPanelModules;
		}
		else if (groupType == NInventoryGroupType.NINVENTORY_GROUP_SKIN)
		{
			return mInventoryPanelPaint;
		}
		
		return null;
	}
	
	public void OnMenuItemBoxClick(NMenuItemBox itemBox)
	{
		// First of all, validate that active profile is equal to active vehicle manager
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		if (mActiveVehicleManager == null || playerProfile.GetItemFromInventory(
			mActiveVehicleManager.VehicleName) == null)
		{
			if (playerProfile.ActiveVehicleProfile != null)
			{
				SwitchActiveVehicleManager(playerProfile.ActiveVehicleProfile.ItemInfo.UniqueName);
			}
		}
		
		// An empty box opens the panel for its group with the selection cleared, so the player can
		// pick something for that slot.
		if (itemBox.ItemProfile == null)
		{
			NMenuInventoryPanel invPanel = GetInventoryPanel(itemBox.mGroupType);
			if (invPanel != null)
			{
				SetActiveInventoryitem(null);
				ActivateInventoryPanel(invPanel, true);
			
				if (mActiveInventoryItem != null)
				{
					mInfoPanel.Populate(mActiveInventoryItem.ItemInfo, mActiveInventoryItem.ItemProfile);
				}
				
				NMenuManager.GetInstance().PlayMenuButtonConfirm();
			}
		}
		else
		{
			NMenuInventoryPanel invPanel = GetInventoryPanel(itemBox.ItemProfile.ItemInfo.GroupType);
			if (invPanel != null)
			{
			}
		}
	}
	
	public void OnInventoryItemBuyClick(NMenuInventoryItem invItem)
	{
		// Only items with no profile yet can be bought. With enough unused EJ, a profile is
		// created, added to the inventory and paid for, then equipped at once and shown in the
		// info panel.
		if (invItem.ItemProfile == null)
		{
			NInventoryItemInfo itemInfo = invItem.ItemInfo;
			
			NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
			int playerEJUnused = playerProfile.PlayerEJUnused;
			int purchasePrice = itemInfo.PurchasePrice;
			
			// An equal balance is enough: 100 unused EJ buys an item priced 100, leaving 0.
			if (playerEJUnused >= purchasePrice)
			{
				NInventoryItemProfile itemProfile = NInventoryManager.GetInstance().CreateInventoryItemProfile(
					itemInfo.UniqueName);
				if (itemProfile != null)
				{
					NMenuManager.GetInstance().PlayMenuButtonConfirm();
					
					// Commit the purchase
					playerProfile.AddItemToInventory(itemProfile);
					playerProfile.DecrementEJUnused(purchasePrice);
					playerProfile.AddEJUsed(purchasePrice);

					// Wrap up implied purchases, and dependencies (vehicles without a skin, etc.)
					if (itemInfo.GroupType == NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
					{
						NInventoryVehicleProfile vehicleProfile = itemProfile as NInventoryVehicleProfile;
						if (vehicleProfile != null)
						{
							NInventoryVehicleInfo vehicleInfo = vehicleProfile.ItemInfo as NInventoryVehicleInfo;
							// A new vehicle with no skin gets its default skin. An owned default
							// skin profile is reused before a new one is created and added, so the
							// view and paint panel have a skin to show.
							if (vehicleProfile.EquippedSkin == null)
							{
								NInventorySkinProfile skinProfile;
								skinProfile = playerProfile.GetItemFromInventory(
									vehicleInfo.DefaultSkinName) as NInventorySkinProfile;
								
								if (skinProfile == null)
								{
									skinProfile = NInventoryManager.GetInstance().CreateInventoryItemProfile(
										vehicleInfo.DefaultSkinName) as NInventorySkinProfile;
									
									if (skinProfile != null)
									{
										playerProfile.AddItemToInventory(skinProfile);
									}
									else
									{
										Debug.LogError("Jet standard skin info not found");
									}
								}
								
								// This equips standard skin
								if (skinProfile != null)
								{
									vehicleProfile.EquipSkin(skinProfile);
								}
							}
						}
					}

					// Order matters: the item gets its new profile first, then EquipItem, and then
					// SetActiveAndOpenInfoPanel fills the info panel from that profile.
					invItem.Refresh(itemProfile);
					EquipItem(itemProfile);
					SetActiveAndOpenInfoPanel(invItem);
					
					NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
					menuPlay.RefreshPlayerProfile();
					playerProfile.CheckJamnAchievement();					
				}
			}
			else
			{
				ShowPopup();
			}
		}
	}
	
	private void ShowPopup()
	{
		// Makes this menu the popup's callback with the nomoney tag and opens the popup. It then
		// hides the vehicle view and all hangar panels until OnPopupCallbackCancel reopens them.
		// In demo mode or without a store the confirm button is hidden, leaving only Ok.
		NMenuManager.GetInstance().PlayMenuButtonCancel();
		
		NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
		NMenuPopup menuPopup = menuPlay.GetChildMenu("NMenuPopup") as NMenuPopup;
		
		if (menuPopup != null)
		{
			menuPopup.SetCallbackMenu(this, "nomoney");
			menuPopup.mLabelDescription.text = NAppProfile.GetInstance().Localize.GetText("nomoney");
			menuPopup.mLabelCancel.text = "Ok";
			
			if (NAppProfile.DEMO_MODE || !NPlatform.GetInstance().StoreEnabled)
			{
				menuPopup.mLabelConfirm.text = string.Empty;
				NGUITools.SetActive(menuPopup.mLabelConfirm.gameObject, false);
			}
			else
			{
				menuPopup.mLabelConfirm.text = "Open\nStore";
			}
			
			menuPlay.OpenChildMenu("NMenuPopup", false);
			
			if (mActiveVehicleManager != null)
			{
				CloseChildMenu(mActiveVehicleManager.MenuName);
			}
			if (mActiveInventoryPanel != null)
			{
				CloseChildMenu(mActiveInventoryPanel.MenuName);
			}
			
			CloseChildMenu(mEquippedPanel.MenuName);
			CloseChildMenu(mInfoPanel.MenuName);
		}
	}
	
	public void OnInventoryItemEquipClick(NMenuInventoryItem invItem)
	{
		// This is what to do when you select equip on the info panel
		if (invItem.ItemProfile != null)
		{
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
			
			// Unequipped items get equipped; an equipped item is toggled off only when it is a
			// module, and other equipped groups do nothing.
			if (!invItem.ItemProfile.Equipped)
			{
				EquipItem(invItem.ItemProfile);
			}
			else if (invItem.ItemInfo.GroupType == NInventoryGroupType.NINVENTORY_GROUP_MODULE)
			{
				UnequipModule(invItem.ItemProfile);
			}
		}
	}
	#endregion
}
