/*
 * Connects the game's store menu to Google Play in-app billing through the GoogleIABManager events
 * and GoogleIAB calls. Initialize subscribes the handlers and starts billing setup. The setup
 * result marks the store ready and, when billing is supported, queries inventory. The SKUs from
 * that query are cached in mSkus and pushed into mMenuStore once the menu has asked for products.
 * A purchase is consumed right after it succeeds, and only a successful consume credits the
 * player's profile and reports to the menu; owned purchases found by the inventory query are
 * consumed the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NStoreKitAndroid : NStoreKit
{
	/// <summary>
	/// Set from the billing setup result; gates RequestProducts and PurchaseProduct.
	/// </summary>
	bool mBillingSupported;
	/// <summary>
	/// True once billing setup has answered, whether billing is supported or not.
	/// </summary>
	bool mInitFinished;
	/// <summary>
	/// Remembers that the menu asked for products, so an inventory result that arrives later still
	/// fills the menu.
	/// </summary>
	bool mMenuRequestedAddItems;
	
	public NStoreKitAndroid()
	{
	}
	
	public override void Initialize()
	{
		base.Initialize();
		mBillingSupported = false;
		mInitFinished = false;
		mMenuRequestedAddItems = false;
		
		// Handlers are attached before GoogleIAB.init so the asynchronous setup result is
		// received; Shutdown must detach this same set.
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		string licenseKey;
		
		// The license key passed to init depends on freemium mode.
		if (NAppProfile.FREEMIUM_MODE)
		{
			licenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY_FREEMIUM";
		}
		else
		{
			licenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		}

		GoogleIAB.init(licenseKey);
	}
	
	public override void Shutdown()
	{
		// Detached before base.Shutdown so later billing events no longer call these handlers.
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		
		base.Shutdown();
	}
	
	public override bool CanMakePayments()
	{
		return mBillingSupported;
	}
	
	public override bool IsStoreReady()
	{
		return mInitFinished;
	}
	
	/// <summary>
	/// Cached SKU details ordered by the trailing digit of each product id; null until the first
	/// successful inventory query, and single slots may stay null.
	/// </summary>
	GoogleSkuInfo[] mSkus;

	public override void RequestProducts()
	{
		mMenuRequestedAddItems = true;
		
		// Before billing setup answers, CanMakePayments is false and nothing is requested here;
		// the flag set above lets the inventory query started by billingQueryResult fill the menu
		// later.
		if (Initialized && CanMakePayments())
		{
			if (mSkus == null || mSkus.Length == 0)
			{
				// Retrieve skus
				QueryInventory();
			}
			else
			{
				AddItemsToStore();
			}
		}
	}
	
	/// <summary>
	/// Adds every non-null cached SKU to the menu, using its array position as the item index, then
	/// reports the request finished; does nothing when either the menu or the cache is missing.
	/// </summary>
	void AddItemsToStore()
	{
		if (mMenuStore != null && mSkus != null)
		{
			for (int i=0; i < mSkus.Length; i++)
			{
				if (mSkus[i] != null)
				{
					mMenuStore.AddShopItem(i, mSkus[i].productId, mSkus[i].title, mSkus[i].description, mSkus[i].price);
				}
			}
			mMenuStore.ProductsRequestFinished(true);
			mMenuRequestedAddItems = true;
		}
	}
	
	public override void QueryInventory()
	{
		Debug.Log("Querying IAP inventory");
		
		// Results arrive asynchronously through queryInventorySucceededEvent or
		// queryInventoryFailedEvent.
		string[] skus = new string[] { "com.rentenor.jamdemo.ejpack1", "com.rentenor.jamdemo.ejpack2", "com.rentenor.jamdemo.ejpack3", "com.rentenor.jamdemo.ejpack4" };
		GoogleIAB.queryInventory(skus);
	}
	
	public override void PurchaseProduct(string productID, int num)
	{
		// Without billing support the request is dropped and the menu gets no callback.
		if (CanMakePayments())
		{
			Debug.Log("Purchasing product: " + productID);
			GoogleIAB.purchaseProduct(productID);
		}
	}
	
	public override void RestorePurchases()
	{
		
	}
	
	void OnApplicationQuit()
	{
	}

	private void billingSupportedEvent()
	{
		billingQueryResult(true);
	}
	
	private void billingNotSupportedEvent(string error)
	{
		billingQueryResult(false);
	}
	
	/// <summary>
	/// Both setup outcomes end here, so the store is reported ready even when billing is
	/// unsupported; inventory is queried only when billing is supported, so mSkus can be filled
	/// before the menu asks.
	/// </summary>
	private void billingQueryResult(bool bSupported)
	{
		Debug.Log("billingQueryResult: " + bSupported);
		mBillingSupported = bSupported;
		mInitFinished = true;
		
		if (mMenuStore != null)
		{
			mMenuStore.StoreReadyCallback();
		}
		
		if (mBillingSupported)
		{
			QueryInventory();
		}
	}

	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log("queryInventorySucceededEvent");

		// SKUs are placed by the last character of the product id, which must be a digit or
		// Convert.ToInt32 throws. With four SKUs, an id ending in 3 goes to slot 2, while a digit
		// of 0 or one above the SKU count is left out and its slot stays null.
		if (skus != null)
		{
			int numSkus = skus.Count;
			
			if (numSkus > 0)
			{
				mSkus = new GoogleSkuInfo[numSkus];
				
				for (int i=0; i < numSkus; i++)
				{
					int index = Convert.ToInt32(skus[i].productId.Substring(skus[i].productId.Length-1));
					if (index > 0 && index <= numSkus)
					{
						mSkus[index-1] = skus[i];
					}
				}
			}
		}
		
		// Owned purchases are consumed now so they get credited through
		// consumePurchaseSucceededEvent; array slots for entries not in the Purchased state remain
		// null.
		string[] purchaseIDs = new string[purchases.Count];
		
		for (int i=0; i < purchases.Count; i++)
		{
			if (purchases[i].purchaseState==GooglePurchase.GooglePurchaseState.Purchased)
			{
				Debug.Log ("Deferred consuming product(s): " + purchases[i].productId);
				purchaseIDs[i]=purchases[i].productId;
			}
		}

		if (purchaseIDs.Length > 0)
		{
			GoogleIAB.consumeProducts(purchaseIDs);
		}
		
		// Fills the menu only if it already asked; otherwise RequestProducts uses the cache later.
		if (mMenuStore != null && mMenuRequestedAddItems)
		{
			AddItemsToStore();
		}
	}
	
	private void queryInventoryFailedEvent(string error)
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
		if (mMenuStore != null)
		{
			mMenuStore.ProductsRequestFinished(false);
		}
	}
	
	private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
	}
	
	/// <summary>
	/// Nothing is credited here; the product is consumed first and the reward is granted only in
	/// consumePurchaseSucceededEvent.
	/// </summary>
	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("purchaseSucceededEvent: " + purchase);
		Debug.Log("Consuming product: " + purchase.productId);
		GoogleIAB.consumeProduct(purchase.productId);
	}
	
	private void purchaseFailedEvent(string error)
	{
		Debug.Log("purchaseFailedEvent: " + error);
		if (mMenuStore != null)
		{
			mMenuStore.PurchaseFailed(error);
		}
	}
	
	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log("consumePurchaseSucceededEvent: " + purchase);
		
			// Only a consumed purchase in the Purchased state is credited; any other state is
			// reported to the menu as cancelled.
			if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
			{
				
				string prefix = NAppProfile.GetInstance().Platform.AppIDPrefix;
				
				// The amount comes from matching the product id against the platform prefix plus a
				// pack suffix, e.g. prefix + ".ejpack2" gives 500000; any other id leaves 0 and
				// falls through to the unknown product message.
				int numEJ = 0;
				if (purchase.productId == prefix + ".ejpack1")
				{
					numEJ = 100000;
				}
				else if (purchase.productId == prefix + ".ejpack2")
				{
					numEJ = 500000;
				}
				else if (purchase.productId == prefix + ".ejpack3")
				{
					numEJ = 2000000;
				}
				else if (purchase.productId == prefix + ".ejpack4")
				{
					numEJ = 10000000;
				}
				
				NLocalize locSys = NAppProfile.GetInstance().Localize;
				string message = String.Empty;
				if (numEJ > 0)
				{
					// Crediting raises the app profile total, turns off ads and adds the amount to
					// the active player's unused balance, then saves the player profile so the
					// grant persists.
					NAppProfile.GetInstance().StoreBoughtEnerjules += numEJ;
					
					NAppProfile.GetInstance().AllowedToShowAds = false;
					
					NPlayerProfile playerProf = NAppProfile.GetInstance().ActivePlayerProfile;
					playerProf.AddEJUnused(numEJ);
			
					
					playerProf.SaveAll();
				
					// For 500000 the message is the purchaseSuccessful text, then 500000, then the
					// thankyou text, joined with no added spaces.
					message = locSys.GetText("purchaseSuccessful") + numEJ.ToString() + locSys.GetText("thankyou");
				}
				else
				{
					message = NAppProfile.GetInstance().Localize.GetText("unknownProduct");
				}
				
				if (mMenuStore != null)
				{
					mMenuStore.PurchaseSuccessful(message);
				}
				
				// Refreshes the play menu, found by its type name among the root child menus, so
				// the new balance shows.
				if (NMenuManager.GetInstance() != null)
				{
					NMenuPlay menuPlay = NMenuManager.GetInstance().GetRootChildMenu(typeof(NMenuPlay).ToString()) as NMenuPlay;
					if (menuPlay != null)
					{
						menuPlay.RefreshPlayerProfile();
					}
				} 
			}
			else
			{
				if (mMenuStore != null)
				{
					mMenuStore.PurchaseCancelled("Cancelled");
				}		
			}
		
	}
	
	private void consumePurchaseFailedEvent(string error)
	{
		Debug.Log("consumePurchaseFailedEvent: " + error);
		if (mMenuStore != null)
		{
			mMenuStore.PurchaseFailed(error);
		}
	}

	/// <summary>
	/// Coroutine that posts the device id, product id and result, plus an MD5 of those three values
	/// and APPKK concatenated in that order; it waits for the request to finish and only logs an
	/// error.
	/// </summary>
	private IEnumerator logTransaction(string productID, string result)
	{
		string deviceID = NAppProfile.GetInstance().vUniqueIdentifier;		
		string hash = NEncrypt.Md5Sum(deviceID + productID + result + NAppProfile.GetInstance().APPKK);

		WWWForm form = new WWWForm();
		form.AddField("ud", deviceID);
		form.AddField("pd", productID);
		form.AddField("rst", result);
		form.AddField("hs", hash);

		Debug.Log ("Logging transaction");
		
		WWW www = new WWW("http://www.rentenor.example/jam/scripts/jamAndroidIAP.php", form);
		
		yield return www;

		if (www.error != null)
		{
			Debug.Log("logTransaction:: Error: " + www.error);
		}
	}
}
