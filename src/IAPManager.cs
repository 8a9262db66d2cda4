/*
 * Handles Google Play in-app purchases and also starts AppsFlyer launch tracking and Chartboost in
 * Start. Start subscribes the billing handlers and initialises billing. Once billing is reported
 * as supported, the inventory is queried, and its result fills the SKU and owned-purchase caches,
 * keyed by product id. PurchaseProduct adds the store prefix, stores the caller's callback and
 * starts the purchase only for a cached id. A successful purchase is consumed first; SUCCESS is
 * reported only when the consume succeeds. Purchase and consume failures report FAILED. GetPrice
 * reads the cache and returns a placeholder text when the id is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour 
{
	/// <summary>
	/// Set to true by billingNotSupportedEvent and queryInventoryFailedEvent. When it is set,
	/// GetPrice returns "ERROR" instead of "UNAVAILABLE" for unknown ids.
	/// </summary>
	private bool isDebug = false;	
	
	public enum purchaseResult
	{
		CANCELLED,
		FAILED,
		SUCCESS,
		WAIT,
	};
	
	public delegate void PurchaseEvent(purchaseResult result);
	
	public static event PurchaseEvent purchaseEvent;
	/// <summary>
	/// Filled only by queryInventorySucceededEvent. Until the inventory arrives, GetPrice reports
	/// no price and PurchaseProduct starts no purchase.
	/// </summary>
	private Dictionary<string, GoogleSkuInfo> _googleproduct = new Dictionary<string, GoogleSkuInfo>();
	
	public Dictionary<string, GooglePurchase> googlePurchases = new Dictionary<string, GooglePurchase>();
	
	private string szPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	private string[] productIdentifiers;
	
	public string PRODUCTID_00 = "ProductID00";
	public string PRODUCTID_01 = "ProductID01";
	public string PRODUCTID_02 = "ProductID02";
	public string PRODUCTID_03 = "ProductID03";
	public string PRODUCTID_04 = "ProductID04";
	public string PRODUCTID_05 = "ProductID05";
	public string PRODUCTID_06 = "ProductID06";
	public string PRODUCTID_07 = "ProductID07";
	public string PRODUCTID_08 = "ProductID08";
	public string PRODUCTID_09 = "ProductID09";
	
	public string tempProductID = string.Empty;
	
	private string[] currencyType = new string[]
	{
		"USD",
		"EUR",
		"GBP",
		"CAD",
		"BTC",
	};
	
	private string szDebug = string.Empty;
	
	private float m_fTimer;
	
	/// <summary>
	/// The callback from the most recent PurchaseProduct call. Each later call replaces it, and
	/// every result handler reports to it.
	/// </summary>
	private PurchaseEvent m_EventRef;
	
	void Start()
	{
		
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.trackAppLaunch();
		
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		
		// These overwrite any values set in the inspector before productIdentifiers is built, so
		// the inventory query always uses these lowercase ids.
		PRODUCTID_00 = "ntpproductid00";
		PRODUCTID_01 = "ntpproductid01";
		PRODUCTID_02 = "ntpproductid02";
		PRODUCTID_03 = "ntpproductid03";
		PRODUCTID_04 = "ntpproductid04";
		PRODUCTID_05 = "ntpproductid05";
		PRODUCTID_06 = "ntpproductid06";
		PRODUCTID_07 = "ntpproductid07";
		PRODUCTID_08 = "ntpproductid08";
		PRODUCTID_09 = "ntpproductid09";
		
		productIdentifiers = new string[] {
			PRODUCTID_00, 
			PRODUCTID_01, 
			PRODUCTID_02, 
			PRODUCTID_03,
			PRODUCTID_04,
			PRODUCTID_05,
			PRODUCTID_06,
			PRODUCTID_07,
			PRODUCTID_08,
			PRODUCTID_09,
		};
		
		ChartboostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE", true);
		ChartboostAndroid.setImpressionsUseActivities(true);
		
		
		// The handlers above are already subscribed, so the billing support result reaches
		// billingSupportedEvent.
		GoogleIAB.init(szPublicKey);
		
		_googleproduct.Clear();
		
		

	}

	void OnDestroy()
	{
		
	}
	
	void Update()
	{
	}
	
	/// <summary>
	/// Expects the full store id as it appears in the inventory, such as "ntpproductid03". It does
	/// not add the prefix the way PurchaseProduct does.
	/// </summary>
	public string GetPrice(string szProductID)
	{
		if( _googleproduct.ContainsKey(szProductID))
			return _googleproduct[szProductID].price;
		else
		{
			if( this.isDebug )
				return "ERROR";
			else
				return "UNAVAILABLE";
		}
	}
	
	public void PurchaseProduct(string szProductID, PurchaseEvent eventResult)
	{
		// Example: "ProductID03" becomes "productid03" and then "ntpproductid03", which matches
		// PRODUCTID_03 after Start.
		szProductID = szProductID.ToLower();
		szProductID = "ntp" + szProductID;
		
		tempProductID = szProductID;
		
		// An id missing from the cached inventory starts no purchase. The callback is still stored
		// below and fires only on a later billing event.
		if( _googleproduct.ContainsKey (szProductID))
		{
			GoogleIAB.purchaseProduct(szProductID);
		}
		
		m_EventRef = eventResult;
				
	}
	
	//Google IAB Implementation
	
	private void billingSupportedEvent()
	{
		// Billing support is what triggers the inventory query; the result arrives in
		// queryInventorySucceededEvent or queryInventoryFailedEvent.
		GoogleIAB.queryInventory(productIdentifiers);
	}
	
	private void billingNotSupportedEvent(string error)
	{
		Debug.Log("billingNotSupportedEvent: " + error);
		this.isDebug = true;
		szDebug = error;
	}
	
	private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		Debug.Log("queryInventorySucceededEvent");
		Prime31.Utils.logObject(purchases);
		Prime31.Utils.logObject(skus);
		
		
		Debug.Log("Adding products:");
		// Both caches are rebuilt from scratch on each query. If an id appears twice, the first
		// entry is kept.
		this._googleproduct.Clear();
		for( int i = 0; i < skus.Count; i ++)
		{
			if( !_googleproduct.ContainsKey(skus[i].productId))
				_googleproduct.Add(skus[i].productId,skus[i]);
		}
		
		googlePurchases.Clear();
		for( int i = 0; i < purchases.Count; i ++)
		{
			Debug.Log("\t" + purchases[i].productId + " " + purchases[i]);
			if( !googlePurchases.ContainsKey(purchases[i].productId))
				googlePurchases.Add(purchases[i].productId,purchases[i]);
		}
		
	}
	
	private void queryInventoryFailedEvent(string error)
	{
		Debug.Log("queryInventoryFailedEvent: " + error);
		this.isDebug = true;
		szDebug = error;
	}
	
	private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
		Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature); 
	}
	
	private void purchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log( "purchaseSucceededEvent: " + purchase );
		if( m_EventRef != null )
		{
			// Success is not reported here. The product is consumed first, and
			// consumePurchaseSucceededEvent reports SUCCESS. With no stored callback, the purchase
			// is not consumed.
			GoogleIAB.consumeProduct( purchase.productId );
		}
	}
	private void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
		if( m_EventRef != null )
		{
			m_EventRef(purchaseResult.SUCCESS);
		}
	}
	
	private void consumePurchaseFailedEvent(string error)
	{
		Debug.Log( "consumePurchaseFailedEvent: " + error );
		if( m_EventRef != null )
		{
			m_EventRef(purchaseResult.FAILED);
		}
	}
	
	private void transactionsRestoredEvent()
	{
		Debug.Log("transactionsRestoredEvent");	
	}	

	private void transactionRestoreFailedEvent(string error)
	{
		Debug.Log("transactionRestoreFailedEvent: " + error);	
	}	

	public void itemDataRequestFailedEvent()
	{
		Debug.Log("failed to retrieve itemData");
	}

	/// <summary>
	/// Subscribed in Start. It reports FAILED to the stored callback, if there is one.
	/// </summary>
	public void purchaseFailedEvent(string reason)
	{
		Debug.Log("Purchase failed: " + reason);
		if( m_EventRef != null )
			m_EventRef(purchaseResult.FAILED);
	}
	
	public void purchaseUpdatesRequestFailedEvent()
	{
		Debug.Log("Failed to retrieve purchases");
	}
	
	public void onSdkAvailableEvent(bool available)
	{
	}
	
	public void onGetUserIdResponseEvent(string param)
	{
	}
}
