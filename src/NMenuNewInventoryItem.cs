using UnityEngine;

/// <summary>
/// Drives one row of a hangar inventory list. ActivateItem binds the static item info and its name
/// and icon once; Refresh then chooses which of the buy, upgrade and equip buttons and the locked
/// banner are visible. It works from demo mode, whether the player owns the item (a null profile
/// means not owned), the item's group and the hangar's active vehicle. The button handlers pass
/// this row to mMenuHangar, and a plain click is forwarded by SendMessage to a target set with
/// SetItemCallback. DeactivateItem unbinds the row so it can be reused.
/// </summary>
public class NMenuNewInventoryItem : MonoBehaviour 
{
	// Public variables
	public NMenuNewHangar mMenuHangar;
	public UILabel mLabelName = null;
	public UISprite mSpriteIcon = null;
	public UIButton mBuyButton = null;
	public UILabel mBuyButtonPrice = null;
	public UIButton mUpgradeButton = null;
	public UILabel mUpgradeButtonLabel = null;
	public UILabel mUpgradeButtonPrice = null;
	public UIButton mEquipButton = null;
	public GameObject mLockedGO = null;
	public UILabel mLabelLocked = null;
	public UISprite mLockedBG = null;
	public UISprite mBackground = null;
	/// <summary>
	/// Shared by all rows: the row background uses mColorSelected or mColorUnselected depending on
	/// mSelected.
	/// </summary>
	public static Color mColorUnselected = new Color(0x41 / 255f, 0.5668016f, 1.0f);
	public static Color mColorSelected = Color.yellow;
	
	// Private variables
	private NInventoryItemInfo mItemInfo = null;
	private NInventoryItemProfile mItemProfile = null;
	private bool mSelected = false;
	/// <summary>
	/// Target and method name for OnClick; both stay null until SetItemCallback, and OnClick does
	/// nothing without a method name.
	/// </summary>
	private GameObject mClickTarget = null;
	private string mClickFunctionName = null;
	
	// Properties
	// =================================================
	public NInventoryItemInfo ItemInfo
	{
		get { return mItemInfo; }
	}
	
	public NInventoryItemProfile ItemProfile
	{
		get { return mItemProfile; }
	}
	
	public bool InUse
	{
		// A row counts as in use only while item info is bound; DeactivateItem clears it.
		get { return (mItemInfo != null); }
	}
	
	// Public functions
	// =================================================
	public void ActivateItem(NInventoryItemInfo itemInfo, NInventoryItemProfile itemProfile)
	{
		// Ensure we're not using already
		if((mItemInfo != null) || (mItemProfile != null))
		{
			// Rebinding without calling DeactivateItem first is refused; the error is logged and
			// the row keeps showing the old item.
			Debug.LogError("This inventory item is already in use.");
			return;
		}
		
		// Set the info
		mItemInfo = itemInfo;
		// itemInfo is dereferenced here, so it must not be null.
		mLabelName.text = mItemInfo.MenuName;
		mSpriteIcon.spriteName = itemInfo.mIconName;

		// Refresh it
		Refresh(itemProfile);
	}
	
	public void DeactivateItem()
	{
		mItemInfo = null;
		mItemProfile = null;
		mSelected = false;
	}
	
	public void Refresh(NInventoryItemProfile itemProfile)
	{
		// Make sure it's active
		NGUITools.SetActive(this.gameObject, true);
		
		// Copy it for internal use
		mItemProfile = itemProfile;
		// Without bound info the row is activated and the profile stored, but buttons and colours
		// keep their previous state.
		if(mItemInfo == null)
		{
			return;
		}

		Color lockedColor = new Color(0x2b / 255f, 0x57 / 255f, 0xc3 / 255f, 1f);
		// Checked first, so in demo mode a full-version-only item shows the "Full Version" banner
		// even when owned.
		bool fullVersionRequired = (NAppProfile.DEMO_MODE && mItemInfo.FullVersionOnly);

		if(fullVersionRequired)
		{
			NGUITools.SetActive(mUpgradeButton.gameObject, false);
			NGUITools.SetActive(mEquipButton.gameObject, false);
			
			mLabelLocked.text = "Full Version";
			NGUITools.SetActive(mBuyButton.gameObject, false);
			NGUITools.SetActive(mLockedGO, true);
			lockedColor = Color.red;
		}
		else if(mItemProfile == null)
		{
			NGUITools.SetActive(mUpgradeButton.gameObject, false);
			NGUITools.SetActive(mEquipButton.gameObject, false);
			
			// We don't own the item, so show the appropriate buy button/text
			if((mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON) || (mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN))
			{
				bool bLocked = false;
				// Weapons and skins lock when the hangar's active vehicle is not in the player's
				// inventory; with no hangar or no active vehicle they stay buyable.
				if(mMenuHangar!=null && mMenuHangar.ActiveVehicleManager!=null)
				{
					// Test for locked vehicle
					NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
					NInventoryVehicleProfile vehicleInv = playerProfile.GetItemFromInventory(mMenuHangar.ActiveVehicleManager.VehicleName) as NInventoryVehicleProfile;
					if(vehicleInv == null)
					{
						bLocked = true;
						NGUITools.SetActive(mBuyButton.gameObject, false);
						NGUITools.SetActive(mLockedGO, true);
						mLabelLocked.text = "Locked";
						lockedColor = Color.red;
					}
				}
				
				if(!bLocked)
				{
					// Allow buying (since it's not locked)
					NGUITools.SetActive(mBuyButton.gameObject, true);
					NGUITools.SetActive(mLockedGO, false);
				}
			}
			else
			{
				// Allow buying the item without restriction
				NGUITools.SetActive(mBuyButton.gameObject, true);
				NGUITools.SetActive(mLockedGO, false);
			}
			
			// The price is written even when the buy button is hidden, so it is current once the
			// item unlocks.
			mBuyButtonPrice.text = mItemInfo.PurchasePrice.ToString();
		}
		else
		{
			// Disable the buy button since we own it already
			NGUITools.SetActive(mBuyButton.gameObject, false);
			
			// Check for it being a weapon or a vehicle
			if((mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_WEAPON) || (mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_VEHICLE))
			{
				NGUITools.SetActive(mUpgradeButton.gameObject, false);
				
				// The Unity object is tested as a bool, which is false when it is null or
				// destroyed; in that case the equip button and banner keep their previous state.
				if(mMenuHangar!=null && mMenuHangar.ActiveVehicleManager)
				{
					if(mItemProfile.Equipped)
					{
						NGUITools.SetActive(mEquipButton.gameObject, false);
						NGUITools.SetActive(mLockedGO, true);
						mLabelLocked.text = "Equipped";
					}
					else
					{
						NGUITools.SetActive(mEquipButton.gameObject, true);
						NGUITools.SetActive(mLockedGO, false);
					}
				}
			}
			else if(mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_SKIN)
			{
				NGUITools.SetActive(mUpgradeButton.gameObject, false);
				
				// Check to see of this vehicle already has a skin
				NPlayerProfile playerProfile = NAppProfile.GetInstance().ActivePlayerProfile;
				NInventoryVehicleProfile vehicleInv = playerProfile.GetItemFromInventory(mMenuHangar.ActiveVehicleManager.VehicleName) as NInventoryVehicleProfile;			
				if(vehicleInv!=null)
				{
					// A skin counts as equipped only if the vehicle's equipped skin has the same
					// unique name as this item.
					if((vehicleInv.EquippedSkin!=null) && (vehicleInv.EquippedSkin.ItemInfo.UniqueName==mItemInfo.UniqueName))
					{
						NGUITools.SetActive(mEquipButton.gameObject, false);
						NGUITools.SetActive(mLockedGO, true);
						mLabelLocked.text = "Equipped";
					}
					else
					{
						NGUITools.SetActive(mEquipButton.gameObject, true);
						NGUITools.SetActive(mLockedGO, false);
					}
				}
				else
				{
					NGUITools.SetActive(mEquipButton.gameObject, false);
					NGUITools.SetActive(mLockedGO, true);
					mLabelLocked.text = "Locked";
					lockedColor = Color.red;
				}
			}
			else
			{
				NGUITools.SetActive(mEquipButton.gameObject, false);
				
				// Check for the max value of this item
				if(mItemInfo.MaxValue == 1)
				{
					NGUITools.SetActive(mUpgradeButton.gameObject, false);
					NGUITools.SetActive(mLockedGO, true);
					mLabelLocked.text = "Equipped";
				}
				else if(mItemProfile.CurrentValue < mItemInfo.MaxValue)
				{
					// Enable the upgrade button, since it can be upgraded
					NGUITools.SetActive(mUpgradeButton.gameObject, true);
					if(mItemInfo.UniqueName == NInventoryManager.NITEM_MODULE_SHOCKWAVE)
					{
						int current = mItemProfile.CurrentValue;
						int max = mItemProfile.ItemInfo.MaxValue;
						mUpgradeButtonLabel.text = "Buy (" + current + "/" + max + ")";
					}
					else
					{
						mUpgradeButtonLabel.text = "Upgrade " + mItemProfile.CurrentValue + "/" + mItemProfile.ItemInfo.MaxValue;
					}
					mUpgradeButtonPrice.text = mItemInfo.GetUpgradeCost(mItemProfile.CurrentValue).ToString();
					NGUITools.SetActive(mLockedGO, false);
				}
				else if(mItemProfile.CurrentValue == mItemInfo.MaxValue)
				{
					// Disable the upgrade button
					NGUITools.SetActive(mUpgradeButton.gameObject, false);
					NGUITools.SetActive(mLockedGO, true);
					if(mItemInfo.UniqueName == NInventoryManager.NITEM_MODULE_SHOCKWAVE)
					{
						int current = mItemProfile.CurrentValue;
						int max = mItemProfile.ItemInfo.MaxValue;
						mLabelLocked.text = "Max (" + current + "/" + max + ")";
					}
					else
					{
						mLabelLocked.text = "Max Upgraded";
					}
				}
			}
		}
		
		// Update the color of stuff
		mBackground.color = (mSelected ? mColorSelected : mColorUnselected);
		// activeSelf reflects the SetActive calls made earlier in this same Refresh, so the banner
		// sprite matches the branch taken.
		if(mLockedGO.activeSelf)
		{
			mLockedBG.spriteName = "MenuButton";
		}
		else
		{
			mLockedBG.spriteName = "MenuButtonBoxOutlineRect";
		}
		// lockedColor is red only for the full-version and locked cases; otherwise it keeps the
		// default set at the top of Refresh.
		mLockedBG.color = lockedColor;
	}
	
	public void AttachToParent(Transform parentTrans)
	{
		// Configure the parent
		this.transform.parent = parentTrans;
		// Local z of -1 places the row in front of its parent; the parent's position, rotation and
		// scale are then inherited unchanged.
		this.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;
		
		// Set the icon depth
		mSpriteIcon.depth = 6;
	}
	
	public void SetItemCallback(GameObject target, string clickFunction)
	{
		// Copy the string
		mClickTarget = target;
		mClickFunctionName = clickFunction;
	}
	
	// Callback functions
	// =================================================
	private void OnClick()
	{
		// Ensure we have a string
		if(string.IsNullOrEmpty(mClickFunctionName))
		{
			return;
		}
				
		// Do we have a gameobject
		if(mClickTarget != null)
		{
			// Passes the row's GameObject as the argument; DontRequireReceiver makes a missing
			// method on the target a silent no-op.
			mClickTarget.SendMessage(mClickFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetSelectedState(bool bSelected)
	{
		mSelected = bSelected;
		// Refresh is rerun with the current profile so the background colour follows the new
		// selection.
		Refresh(mItemProfile);
	}
	
	public void OnBuyButtonClick()
	{
		// Each button handler only forwards this row; without a hangar reference the clicks do
		// nothing.
		if(mMenuHangar!=null)
		{
			mMenuHangar.OnInventoryItemBuyClick(this);
		}
	}
	
	public void OnUpgradeButtonClick()
	{
		if(mMenuHangar!=null)
		{
			mMenuHangar.OnInventoryItemUpgradeClick(this);
		}
	}

	public void OnEquipButtonClick()
	{
		if(mMenuHangar!=null)
		{
			mMenuHangar.OnInventoryItemEquipClick(this);
		}
	}
}
