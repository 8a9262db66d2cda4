// Stand-in for the Google Play billing plug-in: in-memory billing that answers unpaid (unless a test called AllowPurchases(true)), a frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
	public static bool billingSupported = true;	// host setting: false makes init report billing not supported
	public static List<GooglePurchase> purchases = new List<GooglePurchase>();	// purchases held (bought, not yet consumed)
	static bool purchasesAllowed;

	static GoogleIAB () { Host.OnReset += () => { billingSupported = true; purchases.Clear(); purchasesAllowed = false; }; }

	// Only a test calls this; nothing in the game does.
	public static void AllowPurchases (bool allow) { purchasesAllowed = allow; }

	static void Later (Action answer) { Host.NextFrame(answer); }

	public static void init (string publicKey)
	{
		if (billingSupported) Later(() => GoogleIABManager.billingSupportedEvent?.Invoke());
		else Later(() => GoogleIABManager.billingNotSupportedEvent?.Invoke("billing not supported"));
	}

	public static void queryInventory (string[] skus)
	{
		if (!billingSupported) { Later(() => GoogleIABManager.queryInventoryFailedEvent?.Invoke("billing not supported")); return; }
		var infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) infos.Add(new GoogleSkuInfo { productId = sku, price = Price(sku) });
		Later(() => GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(purchases), infos));
	}

	// The number a product id ends with gives its price in dollars, plus 99 cents: "item03" costs "$3.99", "item" "$0.99".
	static string Price (string sku)
	{
		int i = sku.Length;
		while (i > 0 && char.IsDigit(sku[i - 1])) i--;
		return "$" + (i < sku.Length ? int.Parse(sku.Substring(i)) : 0) + ".99";
	}

	public static void purchaseProduct (string sku)
	{
		if (!billingSupported || !purchasesAllowed) { Later(() => GoogleIABManager.purchaseFailedEvent?.Invoke("purchase of " + sku + " not paid")); return; }
		var p = new GooglePurchase { productId = sku };
		purchases.Add(p);
		Later(() => GoogleIABManager.purchaseSucceededEvent?.Invoke(p));
	}

	public static void consumeProduct (string sku)
	{
		var p = purchases.Find(x => x.productId == sku);
		if (p == null) { Later(() => GoogleIABManager.consumePurchaseFailedEvent?.Invoke(sku + " is not owned")); return; }
		purchases.Remove(p);
		Later(() => GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(p));
	}
}

public static class GoogleIABManager
{
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, purchaseFailedEvent, consumePurchaseFailedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;

	// Handlers of objects from an earlier run do not carry over.
	static GoogleIABManager ()
	{
		Host.OnReset += () => {
			billingSupportedEvent = null; billingNotSupportedEvent = queryInventoryFailedEvent = purchaseFailedEvent = consumePurchaseFailedEvent = null;
			queryInventorySucceededEvent = null; purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = consumePurchaseSucceededEvent = null;
		};
	}
}

public class GooglePurchase
{
	public string productId;
	public override string ToString () { return productId; }
}

public class GoogleSkuInfo
{
	public string productId, price;
	public override string ToString () { return productId + " " + price; }
}

namespace Prime31
{
	public static class Utils
	{
		// Logs an object; a list is logged item by item.
		public static void logObject (object obj)
		{
			var list = obj as System.Collections.IEnumerable;
			if (list == null || obj is string) { Debug.Log(obj); return; }
			foreach (object o in list) Debug.Log(o);
		}
	}
}
