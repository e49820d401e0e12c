using UnityEngine;

/// <summary>
/// One hangar menu entry, pooled: ActivateItem claims it, DeactivateItem frees it, and Refresh
/// redraws name, price, button and background state from the item's profile.
/// </summary>
public class NMenuInventoryItem : MonoBehaviour
{
	public UILabel mLabelName;
	public UISprite mSpriteIcon;
	public UISprite mBackground;

	public UIButton mBuyButton;
	public UILabel mBuyButtonLabel;
	public UILabel mBuyButtonPrice;
	public GameObject mBuyButtonEJIcon;

	public UIButton mEquipButton;
	public UILabel mEquipButtonLabel;
	
	public BoxCollider mBoxCollider;

	NInventoryItemInfo mItemInfo;
	NInventoryItemProfile mItemProfile;

	GameObject mClickTarget;
	string mClickFunctionName;

	bool mSelected = false;

	public static Color mColorItemEquipped = Color.cyan;
	public static Color mColorItemAvailable = new Color(0.0f, 1.0f, 0.95686274f, 1.0f);
	public static Color mColorItemSelected = new Color(255.0f, 1.0f, 0.0f, 1.0f);
	public static Color mColorIconNormal = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public static Color mColorItemUnbought = new Color(1.0f, 0.09411765f, 0.09411765f, 1.0f);
	public static Color mColorIconUnbought = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public NInventoryItemInfo ItemInfo
	{
		get
		{
			return mItemInfo;
		}
	}

	public NInventoryItemProfile ItemProfile
	{
		get
		{
			return mItemProfile;
		}
	}

	public bool InUse
	{
		get
		{
			return (mItemInfo != null);
		}
	}

	public void ActivateItem(NInventoryItemInfo itemInfo, NInventoryItemProfile itemProfile)
	{
		// Reuse without DeactivateItem is refused, so a pooled entry never shows two items at
		// once.
		if(mItemInfo != null || mItemProfile != null)
		{
			// This item is already in use.
			Debug.LogError("This inventory item is already in use.");
			return;
		}

		mItemInfo = itemInfo;
		mLabelName.text = mItemInfo.MenuName;
		mSpriteIcon.spriteName = itemInfo.mIconName;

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
		// Refresh also makes the entry visible, so calling it on a hidden pooled entry shows it
		// again.
		NGUITools.SetActive(this.gameObject, true);
		mItemProfile = itemProfile;

		// The background colour is chosen in order: unbought, equipped or available, then selected
		// overrides all of them.
		Color iconColor = NMenuInventoryItem.mColorIconUnbought;

		if (mItemProfile == null)
		{
			NInventoryVehicleProfile vehicleProfile = NAppProfile.GetInstance().ActivePlayerProfile.ActiveVehicleProfile;
			if (vehicleProfile != null)
			{
			}
		}

		// Update buy button
		if(mItemProfile == null)
		{
			// Item is not in inventory yet so show Buy button
			mBuyButton.isEnabled = true;

			mBuyButtonLabel.text = "Buy";
			mBuyButtonPrice.text = mItemInfo.PurchasePrice.ToString();
			NGUITools.SetActive(mBuyButtonPrice.gameObject, true);
			NGUITools.SetActive(mBuyButtonEJIcon, true);
			mBuyButtonLabel.alpha = 1.0f;

			// Equip button should be visible but disabled
			mEquipButton.isEnabled = false;
			mEquipButtonLabel.text = "Equip";
			mEquipButtonLabel.alpha = 0.5f;

			// Update the color
			iconColor = NMenuInventoryItem.mColorItemUnbought;
		}
		else
		{
			// Item is in inventory so show "Bought" for button name and disable it
			mBuyButton.isEnabled = false;
			// The leading newline moves "Bought" down into the space the hidden price and icon
			// left.
			mBuyButtonLabel.text = "\nBought";
			NGUITools.SetActive(mBuyButtonPrice.gameObject, false);
			NGUITools.SetActive(mBuyButtonEJIcon, false);
			mBuyButtonLabel.alpha = 0.5f;

			// Update the equip button
			if(mItemProfile.Equipped)
			{
				// Item is equipped so set the color
				iconColor = NMenuInventoryItem.mColorItemEquipped;

				// Update equip button
				if (mItemInfo.GroupType == NInventoryManager.NInventoryGroupType.NINVENTORY_GROUP_MODULE)
				{
					// Modules can be unequipped so enable button
					mEquipButton.isEnabled = true;
					mEquipButtonLabel.text = "Unequip";
					mEquipButtonLabel.alpha = 1.0f;
				}
				else
				{
					// Can't unequip so disable button
					mEquipButton.isEnabled = false;
					mEquipButtonLabel.text = "Equipped";
					mEquipButtonLabel.alpha = 0.5f;
				}
			}
			else
			{
				// Item is bought and not equipped so set the color
				iconColor = NMenuInventoryItem.mColorItemAvailable;

				// Update equip button
				mEquipButton.isEnabled = true;
				mEquipButtonLabel.text = "Equip";
				mEquipButtonLabel.alpha = 1.0f;
			}
		}

		// If this item is selected, set the selected color
		if (mSelected)
		{
			iconColor = NMenuInventoryItem.mColorItemSelected;
		}

		// Set the icon color
		mSpriteIcon.color = NMenuInventoryItem.mColorIconNormal;

		// Set the background color
		mBackground.color = iconColor;
	}

	public void AttachToParent(Transform parentTrans)
	{
		this.transform.parent = parentTrans;
		// A local z of -1 places the entry just in front of its parent panel.
		this.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;

		mSpriteIcon.depth = 6;
	}

	public void SetItemCallback(GameObject target, string clickFunction)
	{
		mClickTarget = target;
		mClickFunctionName = clickFunction;
	}

	void OnClick()
	{

		// Clicks are ignored until SetItemCallback names a function; the target gets this entry's
		// GameObject and needs no receiver.
		if(string.IsNullOrEmpty(mClickFunctionName))
		{
			return;
		}

		// Call the callback
		if(mClickTarget != null)
		{
			mClickTarget.SendMessage(mClickFunctionName, this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetSelectedState(bool bSelected)
	{
		mSelected = bSelected;
		// This redraws with the current profile, so the selection colour appears at once without a
		// new profile.
		Refresh(mItemProfile);
	}

	/// <summary>
	/// Called when the BUY button is pressed on this Inventory Item.
	/// </summary>
	void OnBuyButtonClick()
	{
		// The hangar is looked up by menu name on every press; if it is not an NMenuHangar the
		// press does nothing.
		NMenu hangarMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay").GetChildMenu("NMenuHangar");
		NMenuHangar hm = hangarMenu as NMenuHangar;

		if (hm != null)
		{
			hm.OnInventoryItemBuyClick(this);
		}
	}

	/// <summary>
	/// Called when the EQUIP button is pressed on this Inventory Item.
	/// </summary>
	void OnEquipButtonClick()
	{
		NMenu hangarMenu = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay").GetChildMenu("NMenuHangar");
		NMenuHangar hm = hangarMenu as NMenuHangar;

		if (hm != null)
		{
			hm.OnInventoryItemEquipClick(this);
		}
	}
}
