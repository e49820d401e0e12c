/*
 * Drives the hangar's equip panel: it fills four inventory panels (vehicles, weapons, modules,
 * paint) with pooled item widgets, tracks which panel and which item are selected, and carries out
 * equip, buy and upgrade actions against the active player profile. Opening fills only the vehicle
 * panel; the other three are filled when the hangar switches vehicle and calls
 * PopulateInventoryForVehicle. Item clicks arrive through a callback named by string, select the
 * item, and then either preview a skin or open the hangar's info panel. Buying and upgrading
 * compare unused EJ with the cost, then debit unused EJ and credit used EJ by the same amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class NMenuNewEquipPanel : NMenu
{
	public NMenuNewHangar mMenuHangar;
	
	public NMenuInventoryPanel mVehiclesInventoryPanel;
	public NMenuInventoryPanel mWeaponsInventoryPanel;
	public NMenuInventoryPanel mModulesInventoryPanel;
	public NMenuInventoryPanel mPaintInventoryPanel;
	
	/// <summary>
	/// Panel currently shown; null until the first ActivateInventoryPanel call. NClose does not
	/// reset it, so reopening restores the last panel.
	/// </summary>
	private NMenuInventoryPanel mActiveInventoryPanel = null;
	/// <summary>
	/// Highlighted item widget; each place that replaces it turns the previous widget's selected
	/// state off first.
	/// </summary>
	private NMenuNewInventoryItem mActiveInventoryItem = null;
	
	/// <summary>
	/// Pool of every widget made by GetFreeInventoryItem; entries are never removed, only reused
	/// once InUse is false.
	/// </summary>
	private List<NMenuNewInventoryItem> mInventoryItems = new List<NMenuNewInventoryItem>();
	
	public NMenuNewInventoryItem ActiveInventoryItem
	{
		get { return mActiveInventoryItem; }
	}
	
	public override void NOpen()
	{
		base.NOpen();
		
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryVehicleProfile activeVehicleProfile = playerProfile.ActiveVehicleProfile;
		// Without an active vehicle the method returns before filling panels or playing the in
		// animation.
		if (activeVehicleProfile == null)
		{
			Debug.LogError("Unable to get playerProfile.ActiveVehicleProfile");
			return;
		}
		
		
		PopulatePanels(playerProfile, mVehiclesInventoryPanel, NInventoryManager.GetInstance().GetVehicleNames());
		
		NMenuInventoryPanel activeInventoryPanel = mActiveInventoryPanel;
		if (activeInventoryPanel == null)
		{
			activeInventoryPanel = mVehiclesInventoryPanel;
		}
		// Cleared so that ActivateInventoryPanel sees a change of panel and opens its child menu;
		// if it still held the same panel, the open step would be skipped.
		mActiveInventoryPanel = null;
		ActivateInventoryPanel(activeInventoryPanel, true);

		PlayAnimation ("NewHangarEquipPanelAnimIn");
	}

	protected override bool IsReadyToFinishOpening() 
	{
		// Opening completes only once the base conditions hold and the in animation has stopped.
		return base.IsReadyToFinishOpening() && ! animation.isPlaying;
	}

	protected override bool IsReadyToFinishClosing ()
	{
		return base.IsReadyToFinishOpening() && ! animation.isPlaying;
	}

	protected override void InternalStartClosing() 
	{
		// The out animation starts before the base begins closing, so the closing check waits for
		// it to finish.
		PlayAnimation ("NewHangarEquipPanelAnimOut");
		base.InternalStartClosing();
	}

	public override void NClose()
	{
		// Panels are cleared before the base close; widgets still flagged InUse afterward are only
		// logged, not forced free.
		CleanUpInventoryItems();
		base.NClose();
	}
	
	/// <summary>
	/// Scans the pool for the first idle widget and reactivates its GameObject. On a miss, for
	/// example a pool of 5 all in use, it loads the prefab, creates a sixth widget under the
	/// hangar's null transform, links it to the hangar and adds it to the pool.
	/// </summary>
	private NMenuNewInventoryItem GetFreeInventoryItem()
	{
		int count = mInventoryItems.Count;
		for (int i = 0; i < count; i++)
		{
			if (! mInventoryItems[i].InUse)
			{
				NGUITools.SetActive(mInventoryItems[i].gameObject, true);
				return mInventoryItems[i];
			}
		}
		
		GameObject prefab = Resources.Load("Prefab/NMenu/NewHangar/NewInventoryItem") as GameObject;
		GameObject itemObj = NGUITools.AddChild(mMenuHangar.mNullTransform.gameObject, prefab);
		NMenuNewInventoryItem inventoryItem = itemObj.GetComponent<NMenuNewInventoryItem>();
		inventoryItem.mMenuHangar = mMenuHangar;
		mInventoryItems.Add(inventoryItem);
		
		return inventoryItem;
	}
	
	private void CleanUpInventoryItems()
	{
		mVehiclesInventoryPanel.ClearAllInventory();
		mWeaponsInventoryPanel.ClearAllInventory();
		mModulesInventoryPanel.ClearAllInventory();
		mPaintInventoryPanel.ClearAllInventory();
		
		if (mInventoryItems != null)
		{
			int count = mInventoryItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (mInventoryItems[i].InUse)
				{
					Debug.LogWarning("Inventory item " + mInventoryItems[i].ItemInfo.UniqueName + " is still in use after clean up.");
				}
			}
		}
	}
	
	/// <summary>
	/// For each name it looks up the item info by the panel's group type, skipping unknown names
	/// with an error, fetches the player's profile for it (null when not owned), then takes a
	/// pooled widget, activates it and attaches it to the grid in list order.
	/// </summary>
	private void PopulatePanels(NPlayerProfile playerProfile, NMenuInventoryPanel invPanel, List<string> itemList)
	{
		// Clearing first keeps the grid from growing when the same panel is refilled on every
		// vehicle switch.
		invPanel.ClearAllInventory();
		
		int count = itemList.Count;
		for (int i = 0; i < count; i++)
		{
			NInventoryItemInfo info = NInventoryManager.GetInstance().GetItemInfo(invPanel.mItemGroupType, itemList[i]);
			if (info == null)
			{
				Debug.LogError("Unable to get NInventoryItemInfo for " + itemList[i]);
				continue;
			}
			
			NInventoryItemProfile itemProfile = playerProfile.GetItemFromInventory(itemList[i]);
			
			NMenuNewInventoryItem inventoryItem = GetFreeInventoryItem();
			inventoryItem.ActivateItem(info, itemProfile);
			// The callback is bound by method name, so renaming OnInventoryItemClickCallback
			// silently stops clicks from arriving.
			inventoryItem.SetItemCallback(this.gameObject, "OnInventoryItemClickCallback");
			// Names follow the list index, so a skipped entry leaves a gap, for example InvItem0
			// then InvItem2.
			inventoryItem.name = "InvItem" + i.ToString();
			invPanel.AttachInventoryItemToGrid(inventoryItem);
		}
	}
	
	/// <summary>
	/// Refills the weapons, modules and paint panels with what the given vehicle can equip; the
	/// vehicle panel is left as it is.
	/// </summary>
	public void PopulateInventoryForVehicle(NVehicleManager vehicleManager, NInventoryVehicleInfo vehicleInfo)
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		PopulatePanels(playerProfile, mWeaponsInventoryPanel, vehicleInfo.GetEquippableWeapons());
		PopulatePanels(playerProfile, mModulesInventoryPanel, vehicleInfo.GetEquippableModules());
		PopulatePanels(playerProfile, mPaintInventoryPanel, vehicleInfo.GetEquippableSkins());
	}
	
	public void RefreshVehicleInventoryItems()
	{
		mVehiclesInventoryPanel.Refresh();
	}

	/// <summary>
	/// Each tab button plays the confirm sound and switches panel with a full reset of the info
	/// panel, preview skin and selection.
	/// </summary>
	public void OnVehiclesButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		ActivateInventoryPanel(mVehiclesInventoryPanel, true);
	}
	
	public void OnWeaponsButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		ActivateInventoryPanel(mWeaponsInventoryPanel, true);
	}
	
	public void OnModulesButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		ActivateInventoryPanel(mModulesInventoryPanel, true);
	}
	
	public void OnPaintButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		ActivateInventoryPanel(mPaintInventoryPanel, true);
	}
	
	public void OnInventoryItemClickCallback(GameObject callingObject)
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		
		NMenuNewInventoryItem menuInvItem = callingObject.GetComponent<NMenuNewInventoryItem>();
		if (menuInvItem != null)
		{
			// Clicking the item that is already selected skips reselection but still reruns the
			// preview or info panel step below.
			if (menuInvItem != mActiveInventoryItem)
			{
				SetActiveInventoryitem(menuInvItem);
			}
			
			NInventoryItemInfo itemInfo = menuInvItem.ItemInfo;
			if (itemInfo != null && itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN)
			{
				// A skin click only changes what the vehicle shows; ClearPreviewSkin later puts
				// the equipped skin back.
				mMenuHangar.CloseInfoPanel();
				
				if (mMenuHangar.ActiveVehicleManager != null)
				{
					mMenuHangar.ActiveVehicleManager.SetSkinProfile(itemInfo as NInventorySkinInfo, mMenuHangar.ActiveVehicleProfile);
				}
			}
			else
			{
				mMenuHangar.OpenInfoPanel(mActiveInventoryItem);
			}
		}
	}
	
	/// <summary>
	/// Deselects the previous widget, clears any skin preview when the item changes, then selects
	/// the new one. A vehicle item switches the displayed vehicle, which refills the other panels;
	/// an owned weapon is passed straight to EquipItem. Passing null closes the info panel.
	/// </summary>
	private void SetActiveInventoryitem(NMenuNewInventoryItem inventoryItem)
	{
		if (mActiveInventoryItem != null)
		{
			if (inventoryItem != mActiveInventoryItem)
			{
				mMenuHangar.ClearPreviewSkin();	
			}
			mActiveInventoryItem.SetSelectedState(false);
		}
		mActiveInventoryItem = inventoryItem;
		if (mActiveInventoryItem != null)
		{
			mActiveInventoryItem.SetSelectedState(true);
			
			if (mActiveInventoryItem.ItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
			{
				mMenuHangar.SwitchActiveVehicleManager(mActiveInventoryItem.ItemInfo.UniqueName);
			}
			else if (mActiveInventoryItem.ItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
			{
				if (mActiveInventoryItem.ItemProfile != null)
				{
					EquipItem(mActiveInventoryItem.ItemProfile);
				}
			}
		}
		else
		{
			mMenuHangar.CloseInfoPanel();
		}
	}
	
	private void ActivateInventoryPanel(NMenuInventoryPanel inventoryPanel, bool bResetInfoPanel)
	{
		if (bResetInfoPanel)
		{
			// Clear preview skin
			mMenuHangar.ClearPreviewSkin();
			
			mMenuHangar.CloseInfoPanel();
			SetActiveInventoryitem(null);
		}
		
		// Nothing below runs when the panel is already active, so pressing the same tab again only
		// performs the reset above.
		if (mActiveInventoryPanel != inventoryPanel)
		{
			if (mActiveInventoryPanel != null)
			{
				CloseChildMenu(mActiveInventoryPanel.MenuName);
			}
			// Every panel other than the target is closed, not just the previous one.
			if (mVehiclesInventoryPanel != inventoryPanel)
			{
				CloseChildMenu(mVehiclesInventoryPanel.MenuName);
			}
			if (mWeaponsInventoryPanel != inventoryPanel)
			{
				CloseChildMenu(mWeaponsInventoryPanel.MenuName);
			}
			if (mModulesInventoryPanel != inventoryPanel)
			{
				CloseChildMenu(mModulesInventoryPanel.MenuName);
			}
			if (mPaintInventoryPanel != inventoryPanel)
			{
				CloseChildMenu(mPaintInventoryPanel.MenuName);
			}
			
			mActiveInventoryPanel = inventoryPanel;
			if (mActiveInventoryPanel != null)
			{
				OpenChildMenu(mActiveInventoryPanel.MenuName, false);
				mActiveInventoryPanel.ResetDragPostion();
				// The selection is kept only when the new panel holds the same item. Otherwise it
				// falls back to what the active vehicle uses: the vehicle itself, its active
				// weapon or its active skin; the modules panel has no fallback. After a reset the
				// selection is already null, so the fallback path is always taken.
				if (mActiveInventoryItem != null)
				{
					mActiveInventoryItem.SetSelectedState(false);
					
				}
				if (mActiveInventoryItem != null && mActiveInventoryPanel.GetMenuInventoryItem(mActiveInventoryItem.ItemInfo) != null)
				{
					mActiveInventoryItem.SetSelectedState(true);
				}
				else
				{
					mActiveInventoryItem = null;
					
					NVehicleManager activeVehicleManager = mMenuHangar.ActiveVehicleManager;
					if (activeVehicleManager != null)
					{
						if (mActiveInventoryPanel.mItemGroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
						{
							NInventoryItemInfo vehicleInfo = NInventoryManager.GetInstance().GetItemInfo(NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE, activeVehicleManager.VehicleName);
							mActiveInventoryItem = mActiveInventoryPanel.GetMenuInventoryItem(vehicleInfo);
						}
						else if (mActiveInventoryPanel.mItemGroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
						{
							NInventoryItemInfo weaponInfo = activeVehicleManager.ActiveWeaponInfo;
							if (weaponInfo != null)
							{
								mActiveInventoryItem = mActiveInventoryPanel.GetMenuInventoryItem(weaponInfo);
							}
						}
						else if (mActiveInventoryPanel.mItemGroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN)
						{
							NInventorySkinInfo skinInfo = activeVehicleManager.ActiveSkinInfo;
							if (skinInfo != null)
							{
								mActiveInventoryItem = mActiveInventoryPanel.GetMenuInventoryItem(skinInfo);
							}
						}
					}
					if (mActiveInventoryItem != null)
					{
						mActiveInventoryItem.SetSelectedState(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only unequipped items change state. Vehicles become the profile's active vehicle and the
	/// hangar switches to them; weapons and modules go into the vehicle's first free slot; skins
	/// are equipped directly. An already equipped weapon is just reapplied to the vehicle model.
	/// </summary>
	public void EquipItem(NInventoryItemProfile itemProfile)
	{
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		NInventoryItemInfo itemInfo = itemProfile.ItemInfo;
		
		if (itemProfile.Equipped == false)
		{
			NMenuNewInventoryItem menuInvItem = null;
			bool bEquipped = false;
			
			if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
			{
				bEquipped = playerProfile.SetActiveVehicleProfile(itemInfo.UniqueName);
				if (bEquipped)
				{
					mMenuHangar.SwitchActiveVehicleManager(itemInfo.UniqueName);
					
					menuInvItem = (NMenuNewInventoryItem) mVehiclesInventoryPanel.GetMenuInventoryItem(itemInfo);
					menuInvItem.Refresh(itemProfile);
					mVehiclesInventoryPanel.Refresh();
				}
			}
			else
			{
				NInventoryVehicleProfile activeVehicleProfile = mMenuHangar.ActiveVehicleProfile;
				
				if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
				{
					if (activeVehicleProfile != null)
					{
						int emptySlidx = activeVehicleProfile.GetEmptyWeaponSlot();
						// A slot index below 1 means no free weapon slot, so nothing is equipped.
						if (emptySlidx >= 1)
						{
							bEquipped = activeVehicleProfile.EquipWeaponAt(emptySlidx, itemProfile as NInventoryWeaponProfile);
							if (bEquipped)
							{
								mMenuHangar.ActiveVehicleManager.SetWeaponProfile(itemProfile as NInventoryWeaponProfile, activeVehicleProfile);
								
								menuInvItem = (NMenuNewInventoryItem) mWeaponsInventoryPanel.GetMenuInventoryItem(itemInfo);
								menuInvItem.Refresh(itemProfile);
								mWeaponsInventoryPanel.Refresh();
							}
						}
					}
				}
				else if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_MODULE)
				{
					if (activeVehicleProfile != null)
					{
						int emptySlidx = activeVehicleProfile.GetFreeModuleIndex();
						// An index of 0 or less means no free module slot.
						if (emptySlidx > 0)
						{
							bEquipped = activeVehicleProfile.EquipModuleAt(emptySlidx, itemProfile as NInventoryModuleProfile);
							if (bEquipped)
							{
								mMenuHangar.ActiveVehicleManager.SetModuleProfile(itemProfile as NInventoryModuleProfile, activeVehicleProfile);
								
								menuInvItem = (NMenuNewInventoryItem) mModulesInventoryPanel.GetMenuInventoryItem(itemInfo);
								menuInvItem.Refresh(itemProfile);
								mModulesInventoryPanel.Refresh();
							}
						}
						else
						{
							/* no more free module slot */
						}
					}
				}
				else if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN)
				{
					if (activeVehicleProfile != null)
					{
						bEquipped = activeVehicleProfile.EquipSkin(itemProfile as NInventorySkinProfile);
						if (bEquipped)
						{
							mMenuHangar.ActiveVehicleManager.SetSkinProfile(itemProfile.ItemInfo as NInventorySkinInfo, activeVehicleProfile);
							
							menuInvItem = (NMenuNewInventoryItem) mPaintInventoryPanel.GetMenuInventoryItem(itemInfo);
							menuInvItem.Refresh(itemProfile);
							mPaintInventoryPanel.Refresh();
						}
					}
				}
			}
			
			// When equipping failed or no group matched, menuInvItem is still null, so the
			// selection is cleared.
			if (mActiveInventoryItem != null)
			{
				mActiveInventoryItem.SetSelectedState(false);
			}
			mActiveInventoryItem = menuInvItem;
			if (mActiveInventoryItem != null)
			{
				mActiveInventoryItem.SetSelectedState(true);	
			}
		}
		else if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
		{
			mMenuHangar.ActiveVehicleManager.SetWeaponProfile(itemProfile as NInventoryWeaponProfile, mMenuHangar.ActiveVehicleProfile);
		}
	}
	
	/// <summary>
	/// Buys only when unused EJ covers the price: with 500 unused and a price of 300, the new
	/// profile is added, unused drops to 200 and used grows by 300; with a price of 600 the
	/// no-money popup shows instead. If no profile can be created, no EJ is spent.
	/// </summary>
	public void BuyItem(NMenuNewInventoryItem invItem)
	{
		NInventoryItemInfo itemInfo = invItem.ItemInfo;
		NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
		
		int unusedEJ = playerProfile.PlayerEJUnused;
		int itemPrice = itemInfo.PurchasePrice;
		
		if (unusedEJ >= itemPrice)
		{
			NMenuManager.GetInstance().PlayMenuButtonConfirm();

			NInventoryItemProfile itemProfile = NInventoryManager.GetInstance().CreateInventoryItemProfile(itemInfo.UniqueName);
			if (itemProfile != null)
			{
				playerProfile.AddItemToInventory(itemProfile);

				playerProfile.DecrementEJUnused(itemPrice);
				playerProfile.AddEJUsed(itemPrice);
				
				// A bought vehicle gets starter gear: when it has no weapon, the first equippable
				// weapon that is owned or can be created is equipped and the loop stops; when it
				// has no skin, its default skin is fetched or created and equipped.
				if (itemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE)
				{
					NInventoryVehicleProfile vehicleProfile = itemProfile as NInventoryVehicleProfile;
					if (vehicleProfile != null)
					{
						NInventoryVehicleInfo vehicleInfo = vehicleProfile.ItemInfo as NInventoryVehicleInfo;
						
						if (vehicleProfile.NumEquippedWeapons == 0)
						{
							List<string> equippableWeapons = vehicleInfo.GetEquippableWeapons();
							for (int i = 0; i < equippableWeapons.Count; i++)
							{
								NInventoryWeaponProfile weaponProfile = playerProfile.GetItemFromInventory(equippableWeapons[i]) as NInventoryWeaponProfile;
								if (weaponProfile == null)
								{
									weaponProfile = NInventoryManager.GetInstance().CreateInventoryItemProfile(equippableWeapons[i]) as NInventoryWeaponProfile;
									if (weaponProfile != null)
									{
										playerProfile.AddItemToInventory(weaponProfile);
									}
									else
									{
										Debug.LogError("Unable to create weapon profile");
									}
								}
								if (weaponProfile != null)
								{
									vehicleProfile.EquipWeaponAt(vehicleProfile.GetEmptyWeaponSlot(), weaponProfile);
									break;
								}
							}
						}
						
						if (vehicleProfile.EquippedSkin == null)
						{
							NInventorySkinProfile skinProfile = playerProfile.GetItemFromInventory(vehicleInfo.DefaultSkinName) as NInventorySkinProfile;
							if (skinProfile == null)
							{
								skinProfile = NInventoryManager.GetInstance().CreateInventoryItemProfile(vehicleInfo.DefaultSkinName) as NInventorySkinProfile;
								if (skinProfile != null)
								{
									playerProfile.AddItemToInventory(skinProfile);
								}
								else
								{
									Debug.LogError("Jet standard skin info not found");
								}
							}
							
							if (skinProfile != null)
							{
								vehicleProfile.EquipSkin(skinProfile);
							}
						}
					}
					mMenuHangar.SwitchActiveVehicleManager(itemInfo.UniqueName);
				}
				
				// Equips the purchase and selects its widget; for a vehicle this also makes it the
				// active vehicle.
				EquipItem(itemProfile);
				invItem.Refresh(itemProfile);
				
				// The play menu is refreshed after the EJ totals change.
				NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
				menuPlay.RefreshPlayerProfile();

				playerProfile.CheckJamnAchievement();
				
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("item", itemInfo.UniqueName);
				// Reports the purchase to Flurry analytics with the item's unique name.
				NAppProfile.GetInstance().mFlurry.LogEvent("buy", parameters, false);
			}

		}
		else
		{
			mMenuHangar.ShowPopup();
		}
	}
	
	/// <summary>
	/// Items already at their maximum value are ignored silently. The cost depends on the current
	/// level, so going from level 2 uses GetUpgradeCost(2), and EJ moves only when IncrementValue
	/// succeeds; too little EJ opens the no-money popup.
	/// </summary>
	public void UpgradeItem(NMenuNewInventoryItem invItem)
	{
		NInventoryItemProfile itemProfile = invItem.ItemProfile;
		int currValue = itemProfile.CurrentValue;
		int maxValue =  itemProfile.ItemInfo.MaxValue;
		if (currValue < maxValue)
		{
			NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
			int unusedEJ = playerProfile.PlayerEJUnused;
			int upgradeCost = itemProfile.ItemInfo.GetUpgradeCost(currValue);

			if (unusedEJ >= upgradeCost)
			{
				if (itemProfile.IncrementValue())
				{
					NMenuManager.GetInstance().PlayMenuButtonConfirm();
					
					playerProfile.DecrementEJUnused(upgradeCost);
					playerProfile.AddEJUsed(upgradeCost);
					
					invItem.Refresh(itemProfile);
					
					NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
					menuPlay.RefreshPlayerProfile();

					// achievement check
					if (itemProfile.ItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON)
					{
						// A weapon that reaches its maximum value unlocks the maximumDamage
						// achievement.
						if (itemProfile.CurrentValue == itemProfile.ItemInfo.MaxValue)
						{
							playerProfile.AchievementsProfile.MarkAsAchieved("maximumDamage", true, true);
						}
					}
					
					Dictionary<string, string> parameters = new Dictionary<string, string>();
					parameters.Add("item", itemProfile.ItemInfo.UniqueName);
					parameters.Add("level", itemProfile.CurrentValue.ToString());
					NAppProfile.GetInstance().mFlurry.LogEvent("upgrade", parameters, false);
				}
			}
			else
			{
				mMenuHangar.ShowPopup();
			}
		}
	}
}
