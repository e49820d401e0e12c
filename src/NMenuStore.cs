using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enerjule store tab of NMenuPlay. While open it is the store kit's menu: it asks for the
/// products, shows one NMenuShopItem row per product, and runs a purchase behind the NMenuPurchase
/// wait popup until the store kit reports how it ended.
/// </summary>
public class NMenuStore : NMenu
{
	public UILabel mLabelDescription;

	public UIGrid mGrid;

	/// <summary>
	/// Rows in product order; rows missing for a product index are made from the prefab.
	/// </summary>
	public List<NMenuShopItem> mShopItems = new List<NMenuShopItem>();

	private const string PurchaseMenuName = "NMenuPurchase";

	/// <summary>
	/// Empties the rows and hands this menu to the store kit before asking for products, so the
	/// kit's callbacks, even ones made during the request, come back here.
	/// </summary>
	public override void NOpen()
	{
		base.NOpen();

		if (animation != null)
		{
			PlayAnimation("NMenuStorePanelIn");
		}

		for (int i = 0, count = mShopItems.Count; i < count; i++)
		{
			mShopItems[i].mInUse = false;
			NGUITools.SetActive(mShopItems[i].gameObject, false);
		}

		NStoreKit storeKit = NAppProfile.GetInstance().StoreKit;
		if (storeKit != null)
		{
			storeKit.SetStore(this);
		}

		RequestProducts();

		NAppProfile.GetInstance().mFlurry.LogEvent("menuStore", false);
	}

	/// <summary>
	/// The store kit is let go first, so callbacks that arrive after the close find no menu.
	/// </summary>
	public override void NClose()
	{
		NAppProfile appProfile = NAppProfile.GetInstance();
		if (appProfile != null && appProfile.StoreKit != null)
		{
			appProfile.StoreKit.SetStore(null);
		}

		base.NClose();
	}

	protected override bool IsReadyToFinishOpening()
	{
		return base.IsReadyToFinishOpening() && (animation == null || !animation.isPlaying);
	}

	protected override bool IsReadyToFinishClosing()
	{
		return base.IsReadyToFinishClosing() && (animation == null || !animation.isPlaying);
	}

	protected override void InternalStartClosing()
	{
		if (animation != null)
		{
			PlayAnimation("NMenuStorePanelOut");
		}

		base.InternalStartClosing();
	}

	/// <summary>
	/// Until billing has answered, the request text stays up and StoreReadyCallback asks again.
	/// A store that answered but cannot take payments is shown as unavailable.
	/// </summary>
	private void RequestProducts()
	{
		NLocalize localize = NAppProfile.GetInstance().Localize;
		NStoreKit storeKit = NAppProfile.GetInstance().StoreKit;

		if (storeKit == null || (storeKit.IsStoreReady() && !storeKit.CanMakePayments()))
		{
			ProductsRequestFinished(false);
			return;
		}

		mLabelDescription.text = localize.GetText("requestProducts");

		if (storeKit.IsStoreReady())
		{
			storeKit.RequestProducts();
		}
	}

	/// <summary>
	/// Store kit callback: billing has answered whether payments can be made.
	/// </summary>
	public void StoreReadyCallback()
	{
		if (IsMenuOpening || IsMenuOpened)
		{
			RequestProducts();
		}
	}

	/// <summary>
	/// Store kit callback: fills row index with a product. The same index sent again overwrites
	/// its row, so a repeated product list shows each product once.
	/// </summary>
	public void AddShopItem(int index, string id, string title, string desc, string price)
	{
		if (index < 0)
		{
			return;
		}

		while (mShopItems.Count <= index)
		{
			GameObject prefab = Resources.Load("Prefab/NMenu/Store/PFShopItem") as GameObject;
			if (prefab == null)
			{
				Debug.LogError("PFShopItem not found for shop item " + index);
				return;
			}

			GameObject itemObj = NGUITools.AddChild(mGrid.gameObject, prefab);
			itemObj.name = "ShopItem" + mShopItems.Count;
			mShopItems.Add(itemObj.GetComponent<NMenuShopItem>());
		}

		NMenuShopItem shopItem = mShopItems[index];
		NGUITools.SetActive(shopItem.gameObject, true);
		shopItem.PopupateInfo(id, title, desc, price);

		shopItem.mBuyButtonMessage.target = gameObject;
		shopItem.mBuyButtonMessage.functionName = "OnBuyButton";
	}

	/// <summary>
	/// Store kit callback: the product list is complete, or could not be had.
	/// </summary>
	public void ProductsRequestFinished(bool success)
	{
		NLocalize localize = NAppProfile.GetInstance().Localize;

		if (success)
		{
			mLabelDescription.text = localize.GetText("storeDesc");
		}
		else
		{
			mLabelDescription.text = localize.GetText("storeUnavailable");

			for (int i = 0, count = mShopItems.Count; i < count; i++)
			{
				mShopItems[i].mInUse = false;
				NGUITools.SetActive(mShopItems[i].gameObject, false);
			}
		}

		mGrid.Reposition();
	}

	/// <summary>
	/// Store kit callback. The message is the whole text to show (amount bought, or the unknown
	/// product notice).
	/// </summary>
	public void PurchaseSuccessful(string message)
	{
		FinishPurchase(message);
	}

	/// <summary>
	/// Store kit callback; the store's own error is only logged.
	/// </summary>
	public void PurchaseFailed(string error)
	{
		Debug.Log("NMenuStore purchase failed: " + error);
		FinishPurchase(NAppProfile.GetInstance().Localize.GetText("purchaseFailed"));
	}

	public void PurchaseCancelled(string message)
	{
		FinishPurchase(NAppProfile.GetInstance().Localize.GetText("purchaseCancelled"));
	}

	/// <summary>
	/// The result texts begin with blank lines, so they go under the "contacting store" line of the
	/// wait popup, which then stops spinning and shows its close button. A result with no purchase
	/// waiting (an earlier purchase the store kit settles now) opens the popup with the result alone.
	/// </summary>
	private void FinishPurchase(string resultText)
	{
		NMenuPurchase purchaseMenu = GetChildMenu(PurchaseMenuName) as NMenuPurchase;
		if (purchaseMenu == null)
		{
			return;
		}

		if (purchaseMenu.IsMenuClosed)
		{
			if (!IsMenuOpening && !IsMenuOpened)
			{
				return;
			}

			OpenChildMenu(PurchaseMenuName, false);
			purchaseMenu.mDescription.text = resultText.TrimStart('\n');
		}
		else
		{
			purchaseMenu.mDescription.text += resultText;
		}

		purchaseMenu.FinishPurchase();
	}

	// callback from UIButtonMessage on a shop row's buy button
	public void OnBuyButton(GameObject buttonGO)
	{
		NMenuShopItem shopItem = null;
		for (int i = 0, count = mShopItems.Count; i < count; i++)
		{
			if (mShopItems[i].mInUse && mShopItems[i].mBuyButtonMessage.gameObject == buttonGO)
			{
				shopItem = mShopItems[i];
				break;
			}
		}

		NStoreKit storeKit = NAppProfile.GetInstance().StoreKit;
		NMenuPurchase purchaseMenu = GetChildMenu(PurchaseMenuName) as NMenuPurchase;
		// A second tap while the wait popup is up is ignored.
		if (shopItem == null || storeKit == null || purchaseMenu == null || !purchaseMenu.IsMenuClosed)
		{
			return;
		}

		NMenuManager.GetInstance().PlayMenuButtonConfirm();

		// The popup opens before the request, since the store kit may answer within it.
		OpenChildMenu(PurchaseMenuName, false);
		purchaseMenu.StartPurchase(shopItem.mLabelName.text);

		storeKit.PurchaseProduct(shopItem.mProductID, 1);
	}

	// callback from UIButton (the wait popup's close button)
	public void OnPurchaseCloseButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();
		CloseChildMenu(PurchaseMenuName);
	}

	// callback from UIButton
	public void OnBackButton()
	{
		NMenuManager.GetInstance().PlayMenuButtonConfirm();

		// The store is reached from the hangar tab and its "not enough Enerjules" popup, so back
		// returns there.
		NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu("NMenuPlay") as NMenuPlay;
		if (menuPlay != null)
		{
			menuPlay.OpenHangarMenu();
		}
	}
}
