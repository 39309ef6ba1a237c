/*
 * Stand-in for the Prime31 in-app purchase plug-in (IAP combo, Google IAB manager and purchase
 * types). The store answers unpaid: product data comes back empty, nothing has been bought
 * before, and every purchase calls back failed. The store never reports a purchase awaiting
 * verification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPProduct
{
}

public class GooglePurchase
{
	public string productId { get; private set; }
}

public static class GoogleIABManager
{
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
}

public static class IAP
{
	private const string Unpaid = "No store here: nothing was bought";

	/// <summary>
	/// Purchases the store still holds from earlier sessions: none.
	/// </summary>
	public static List<GooglePurchase> androidPurchasedItems
	{
		get { return new List<GooglePurchase>(); }
	}

	public static void init(string androidPublicKey)
	{
	}

	public static void requestProductData(string[] iosProductIds, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		completionHandler(new List<IAPProduct>());
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, string, string> completionHandler)
	{
		Debug.Log("IAP: " + Unpaid + " (" + productId + ")");
		completionHandler(false, productId, Unpaid);
	}

	public static void purchaseNonconsumableProduct(string productId, Action<bool, string, string> completionHandler)
	{
		Debug.Log("IAP: " + Unpaid + " (" + productId + ")");
		completionHandler(false, productId, Unpaid);
	}
}
