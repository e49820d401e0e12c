/*
 * Hangar menu that owns the per-vehicle child menus, the equip panel and the info panel, and keeps
 * one active vehicle manager whose model, weapon and skin follow the player's stored vehicle
 * profile. Opening switches to the profile's active vehicle and then opens the equip panel. A
 * switch opens that vehicle's child menu, points the touch rotator at it, syncs equipped data and
 * refills the equip panel. Buy, upgrade and equip clicks pass ownership checks here before
 * reaching the equip panel, and a no-money popup hides the hangar's children until dismissed.
 */
using UnityEngine;
using System.Collections.Generic;

public class NMenuNewHangar : NMenu
{
	/// <summary>
	/// Looked up by MenuName in GetVehicleManager.
	/// </summary>
	public List<NVehicleManager> mVehicleManagers;
	
	/// <summary>
	/// Null while the hangar is closed or when no manager matches the requested name.
	/// </summary>
	private NVehicleManager	mActiveVehicleManager;
	
	public NMenuNewEquipPanel mEquipPanel;
	public NMenuNewInfoPanel mInfoPanel;
	public NMenuVehicleTouchRotator mRotator;
	
	public Transform mNullTransform;

	public NVehicleManager ActiveVehicleManager 
	{
		get { return mActiveVehicleManager; }
	}
	
	public NInventoryVehicleInfo ActiveVehicleInfo 
	{
		get { return mActiveVehicleManager != null ? NInventoryManager.GetInstance().GetItemInfo(NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE, mActiveVehicleManager.VehicleName) as NInventoryVehicleInfo : null; }
	}
	
	/// <summary>
	/// Null when there is no active manager or the player does not own the shown vehicle.
	/// </summary>
	public NInventoryVehicleProfile ActiveVehicleProfile 
	{
		get { return mActiveVehicleManager != null ? NAppProfile.GetInstance().ActivePlayerProfile.GetItemFromInventory(mActiveVehicleManager.VehicleName) as NInventoryVehicleProfile : null; }
	}
	
	public override void NOpen()
	{
		base.NOpen();
		
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleProfile activeVehicleProfile = playerProfile.ActiveVehicleProfile;
		if (activeVehicleProfile == null)
		{
			Debug.LogError("Unable to get playerProfile.ActiveVehicleProfile");
			return;
		}
		
		// The vehicle is switched before the equip panel is opened, so its weapon, module and
		// paint panels are already filled.
		SwitchActiveVehicleManager(activeVehicleProfile.ItemInfo.UniqueName);
		OpenChildMenu(mEquipPanel.mMenuName, false);
	}
	
	public override void NClose()
	{
		mActiveVehicleManager = null;
		
		base.NClose();
	}

	/// <summary>
	/// A different name closes the old vehicle's child menu first; the same name keeps the manager
	/// but still reopens its menu when closed and reloads all equipment, which is how the popup's
	/// cancel restores the view.
	/// </summary>
	public void SwitchActiveVehicleManager(string vehicleName)
	{
		if (mActiveVehicleManager != null && mActiveVehicleManager.VehicleName != vehicleName)
		{
			CloseChildMenu(mActiveVehicleManager.MenuName);
			mActiveVehicleManager = null;
		}
		if (mActiveVehicleManager == null)
		{	
			mActiveVehicleManager = GetVehicleManager(vehicleName);
		}

		if (mActiveVehicleManager != null)
		{
			NMenu vehicleManagerMenu = GetChildMenu(mActiveVehicleManager.MenuName);
			if (vehicleManagerMenu != null && ! vehicleManagerMenu.IsMenuOpened && ! vehicleManagerMenu.IsMenuOpening)
			{
				OpenChildMenu(vehicleManagerMenu.MenuName, false);
			}
			
			mRotator.mActiveVehicleManager = mActiveVehicleManager;
			
			NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
			// Equipped weapons and modules are synced from the vehicle before its profile is read
			// below.
			playerProfile.RefreshEquippedWeaponsFromVehicle(mActiveVehicleManager.VehicleName);
			playerProfile.RefreshEquippedModulesFromVehicle(mActiveVehicleManager.VehicleName);
			
			NInventoryVehicleInfo vehicleInfo = null;
			NInventoryVehicleProfile vehicleProfile = playerProfile.GetItemFromInventory(mActiveVehicleManager.VehicleName) as NInventoryVehicleProfile;
			if (vehicleProfile != null)
			{
				vehicleInfo = vehicleProfile.VehicleInfo;
				
				int numEquippedWeapons = vehicleProfile.NumEquippedWeapons;
				// Only the weapon in slot 1 is put on the vehicle model.
				if (numEquippedWeapons >= 1)
				{
					mActiveVehicleManager.SetWeaponProfile(vehicleProfile.GetEquippedWeaponAt(1),vehicleProfile);	
				}
				NInventorySkinProfile skinProfile = vehicleProfile.EquippedSkin;
				if (skinProfile != null)
				{
					mActiveVehicleManager.SetSkinProfile(skinProfile.SkinInfo, vehicleProfile);
				}
			}
			else
			{
				// For an unowned vehicle the info comes from the inventory manager and no weapon
				// or skin is applied.
				vehicleInfo = NInventoryManager.GetInstance().GetVehicle(mActiveVehicleManager.VehicleName);
			}
			
			mEquipPanel.PopulateInventoryForVehicle(mActiveVehicleManager, vehicleInfo);
			mEquipPanel.RefreshVehicleInventoryItems();
			
		}
	}
	
	/// <summary>
	/// Linear search; returns null when no manager's MenuName matches.
	/// </summary>
	private NVehicleManager GetVehicleManager(string vehicleName)
	{
		int count = mVehicleManagers.Count;
		for (int i = 0; i < count; i++)
		{
			if (mVehicleManagers[i].MenuName == vehicleName)
			{
				return mVehicleManagers[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns a widget to the pool: deactivated, reparented under mNullTransform and hidden until
	/// reused.
	/// </summary>
	public void ReturnMenuInventoryItem(NMenuNewInventoryItem item)
	{
		if (item != null)
		{
			item.DeactivateItem();
			item.transform.parent = mNullTransform;
			NGUITools.SetActive(item.gameObject, false);
		}
	}
	
	/// <summary>
	/// Undoes a skin preview by reapplying the equipped skin, or for an unowned vehicle the default
	/// skin with a null profile.
	/// </summary>
	public void ClearPreviewSkin()
	{
		NInventoryVehicleProfile vehicleProfile = ActiveVehicleProfile;
		if (vehicleProfile != null)
		{
			NInventorySkinProfile skinProfile = vehicleProfile.EquippedSkin;
			if (skinProfile != null)
			{
				mActiveVehicleManager.SetSkinProfile(skinProfile.SkinInfo, vehicleProfile);
			}
		}
		else if (ActiveVehicleInfo != null)
		{
			NInventorySkinInfo sKinInfo = NInventoryManager.GetInstance().GetSkin(ActiveVehicleInfo.DefaultSkinName);
			if (sKinInfo != null)
			{
				mActiveVehicleManager.SetSkinProfile(sKinInfo, null);
			}
		}
	}
	
	public void CloseInfoPanel()
	{
		if (mInfoPanel.IsMenuOpened || mInfoPanel.IsMenuOpening)
		{
			CloseChildMenu(mInfoPanel.mMenuName);
		}
	}
	
	public void OpenInfoPanel(NMenuNewInventoryItem inventoryItem)
	{
		// The panel is opened only when closed or closing, but Populate always runs, so an open
		// panel switches to the new item.
		if (mInfoPanel.IsMenuClosing || mInfoPanel.IsMenuClosed)
		{
			OpenChildMenu(mInfoPanel.MenuName, false);
		}
		
		mInfoPanel.Populate(inventoryItem.ItemInfo, inventoryItem.ItemProfile);
	}
	
	#region Inventory Button Callback
	/// <summary>
	/// Buying is offered only for unowned items, upgrading only for owned ones, and equipping only
	/// for owned items not yet equipped.
	/// </summary>
	public void OnInventoryItemBuyClick(NMenuNewInventoryItem invItem)
	{
		if (invItem.ItemProfile == null)
		{
			mEquipPanel.BuyItem(invItem);
		}
	}
	
	public void OnInventoryItemUpgradeClick(NMenuNewInventoryItem invItem)
	{
		if (invItem.ItemProfile != null)
		{
			mEquipPanel.UpgradeItem(invItem);
		}
	}
	
	public void OnInventoryItemEquipClick(NMenuNewInventoryItem invItem)
	{
		if (invItem.ItemProfile != null && ! invItem.ItemProfile.Equipped)
		{
			NMenuManager.GetInstance().PlayMenuButtonConfirm();
			mEquipPanel.EquipItem(invItem.ItemProfile);
		}
	}
	#endregion
	
	
	#region popup panel
	public void ShowPopup()
	{
		NMenuManager.GetInstance().PlayMenuButtonCancel();
		
		NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
		NMenuPopup popupMenu = menuPlay.GetChildMenu("NMenuPopup") as NMenuPopup;
		if (popupMenu != null)
		{
			popupMenu.SetCallbackMenu(this, "nomoney");
			popupMenu.mLabelDescription.text = NAppProfile.GetInstance().Localize.GetText("nomoney");
			popupMenu.mLabelCancel.text = "Ok";
			// In demo mode or with the store disabled the confirm button is hidden, leaving only
			// Ok.
			if (NAppProfile.DEMO_MODE || ! NPlatform.GetInstance().StoreEnabled)
			{
				popupMenu.mLabelConfirm.text = string.Empty;
				NGUITools.SetActive(popupMenu.mLabelConfirm.gameObject, false);
			}
			else
			{
				popupMenu.mLabelConfirm.text = "Open\nStore";
			}
			
			menuPlay.OpenChildMenu("NMenuPopup", false);
			
			// The vehicle, equip and info children are closed while the popup is up; cancel
			// reopens the vehicle and equip panel but not the info panel.
			if (mActiveVehicleManager != null)
			{
				CloseChildMenu(mActiveVehicleManager.MenuName);
			}
			CloseChildMenu(mEquipPanel.MenuName);
			CloseChildMenu(mInfoPanel.MenuName);
		}
	}
	
	public override void OnPopupCallbackConfirm(string msg)
	{
		if (msg == "nomoney")
		{
			NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
			menuPlay.OpenStoreMenu();
		}
	}
	
	public override void OnPopupCallbackCancel(string msg)
	{
		if (msg == "nomoney")
		{
			if (mActiveVehicleManager != null)
			{
				SwitchActiveVehicleManager(mActiveVehicleManager.VehicleName);
			}
			
			OpenChildMenu(mEquipPanel.MenuName, false);
			
			NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
			menuPlay.CloseChildMenu("NMenuPopup");
		}
	}
	#endregion
}
