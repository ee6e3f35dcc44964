// Stand-in for the Prime31 Google Play In-App Billing plug-in (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo). A stand-in: there is no store. init answers billing supported,
// queryInventory answers with a product per sku asked (prices from the table below) and the
// purchases held, and every purchase fails (unpaid) unless a test called TestApprovePurchases(true).
// Events fire at once, inside the call.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public string productId { get; set; }

	public override string ToString()
	{
		return "GooglePurchase productId: " + productId;
	}
}

public class GoogleSkuInfo
{
	public string title { get; set; }
	public string price { get; set; }
	public string productId { get; set; }
	public string priceAmountMicros { get; set; }
	public string priceCurrencyCode { get; set; }

	public override string ToString()
	{
		return "GoogleSkuInfo productId: " + productId + ", title: " + title + ", price: " + price;
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseBillingNotSupported( string error ) { billingNotSupportedEvent?.Invoke( error ); }
	internal static void RaiseQueryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) { queryInventorySucceededEvent?.Invoke( purchases, skus ); }
	internal static void RaiseQueryInventoryFailed( string error ) { queryInventoryFailedEvent?.Invoke( error ); }
	internal static void RaisePurchaseCompleteAwaitingVerification( string purchaseData, string signature ) { purchaseCompleteAwaitingVerificationEvent?.Invoke( purchaseData, signature ); }
	internal static void RaisePurchaseSucceeded( GooglePurchase purchase ) { purchaseSucceededEvent?.Invoke( purchase ); }
	internal static void RaisePurchaseFailed( string error ) { purchaseFailedEvent?.Invoke( error ); }
	internal static void RaiseConsumePurchaseSucceeded( GooglePurchase purchase ) { consumePurchaseSucceededEvent?.Invoke( purchase ); }
	internal static void RaiseConsumePurchaseFailed( string error ) { consumePurchaseFailedEvent?.Invoke( error ); }

	internal static void Reset()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseCompleteAwaitingVerificationEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
	}
}

public static class GoogleIAB
{
	// The stand-in store's listing: the n-th sku asked for gets the n-th price (yen; the last one
	// for any sku past the table).
	static readonly int[] PriceYen = { 120, 240, 360, 1000, 1800 };

	static bool initialised;
	static bool billingSupported = true;
	static bool approvePurchases;
	static readonly List<GooglePurchase> held = new List<GooglePurchase>();

	// Test-readable records: every sku the game asked to buy, and every sku consumed.
	public static readonly List<string> PurchaseRequests = new List<string>();
	public static readonly List<string> ConsumedProducts = new List<string>();

	// Test hook: from now on purchases are approved (paid) or, with false, fail as unpaid again.
	public static void TestApprovePurchases( bool approve )
	{
		approvePurchases = approve;
	}

	// Test hook: the store holds a bought, not yet consumed purchase of this sku (as if bought in an
	// earlier run); queryInventory reports it.
	public static void TestHoldPurchase( string sku )
	{
		held.Add( new GooglePurchase { productId = sku } );
	}

	// Test hook: with false, init answers billing not supported (call before the game's init).
	public static void TestSetBillingSupported( bool supported )
	{
		billingSupported = supported;
	}

	public static void enableLogging( bool shouldEnable )
	{
	}

	public static void init( string publicKey )
	{
		if( billingSupported )
		{
			initialised = true;
			GoogleIABManager.RaiseBillingSupported();
		}
		else
		{
			GoogleIABManager.RaiseBillingNotSupported( "Billing is not supported (stand-in)" );
		}
	}

	public static void queryInventory( string[] skus )
	{
		if( !initialised )
		{
			GoogleIABManager.RaiseQueryInventoryFailed( "Billing is not initialised (stand-in)" );
			return;
		}
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		for( int i = 0; i < skus.Length; ++i )
		{
			int yen = PriceYen[Math.Min( i, PriceYen.Length - 1 )];
			infos.Add( new GoogleSkuInfo
			{
				productId = skus[i],
				title = "Product " + skus[i],
				price = "¥" + yen,
				priceAmountMicros = ( yen * 1000000L ).ToString(),
				priceCurrencyCode = "JPY",
			} );
		}
		GoogleIABManager.RaiseQueryInventorySucceeded( new List<GooglePurchase>( held ), infos );
	}

	public static void purchaseProduct( string sku )
	{
		PurchaseRequests.Add( sku );
		if( !initialised || !approvePurchases )
		{
			UnityEngine.Debug.Log( "GoogleIAB stand-in: purchase of " + sku + " not paid" );
			GoogleIABManager.RaisePurchaseFailed( "Purchase not paid (stand-in)" );
			return;
		}
		GooglePurchase purchase = new GooglePurchase { productId = sku };
		held.Add( purchase );
		GoogleIABManager.RaisePurchaseCompleteAwaitingVerification( "{\"productId\":\"" + sku + "\"}", string.Empty );
		GoogleIABManager.RaisePurchaseSucceeded( purchase );
	}

	public static void consumeProduct( string sku )
	{
		GooglePurchase purchase = held.Find( p => p.productId == sku );
		if( purchase == null )
		{
			GoogleIABManager.RaiseConsumePurchaseFailed( "Item not owned: " + sku + " (stand-in)" );
			return;
		}
		held.Remove( purchase );
		ConsumedProducts.Add( sku );
		GoogleIABManager.RaiseConsumePurchaseSucceeded( purchase );
	}

	internal static void Reset()
	{
		initialised = false;
		billingSupported = true;
		approvePurchases = false;
		held.Clear();
		PurchaseRequests.Clear();
		ConsumedProducts.Clear();
		GoogleIABManager.Reset();
	}
}
