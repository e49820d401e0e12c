// Stand-in for Google in-app billing: supported, lists the products asked for; every purchase ends unpaid unless a test sets StandInPays.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	// Stand-in setting for tests only: when true a purchase is paid. Nothing in the game sets it.
	public static bool StandInPays;

	static readonly Dictionary<string, GooglePurchase> sOwned = new Dictionary<string, GooglePurchase>();

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB: init");
		GoogleIABManager.RaiseBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string id in skus)
		{
			string title = id.Substring(id.LastIndexOf('.') + 1);
			infos.Add(new GoogleSkuInfo { productId = id, title = title, description = "Product " + title + " (" + id + ")", price = "$0.99" });
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string productId)
	{
		if (!StandInPays)
		{
			GoogleIABManager.RaisePurchaseFailed("Purchase of " + productId + " not paid");
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = productId, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
		sOwned[productId] = purchase;
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string productId)
	{
		GooglePurchase purchase;
		if (productId != null && sOwned.TryGetValue(productId, out purchase))
		{
			sOwned.Remove(productId);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
		}
		else GoogleIABManager.RaiseConsumePurchaseFailed("Nothing bought to consume for " + productId);
	}

	public static void consumeProducts(string[] productIds)
	{
		foreach (string id in productIds) consumeProduct(id);
	}
}
