// Stand-in for the outside Google Play billing plugin: the calls into the billing service.
// There is no store here, so nothing is paid: products list as not owned and a purchase fails,
// unless a test's own call (SetPurchasableForTest) made that product purchasable; once bought
// there, it lists as owned until ResetForTest.
// Answers come back a frame later through GoogleIABManager, as the service's callbacks would.
using System.Collections.Generic;

public static class GoogleIAB
{
	static readonly HashSet<string> _purchasable = new HashSet<string>();
	static readonly HashSet<string> _owned = new HashSet<string>();

	public static void init(string publicKey)
	{
		GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		GoogleIABManager.ClearPending();
	}

	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			skuInfos.Add(new GoogleSkuInfo { productId = sku, title = sku, price = "-", description = "" });
			if (_owned.Contains(sku))
				purchases.Add(new GooglePurchase { productId = sku });
		}
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
	}

	public static void purchaseProduct(string sku)
	{
		if (_purchasable.Contains(sku))
		{
			_owned.Add(sku);
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase { productId = sku }));
		}
		else
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("Billing unavailable: " + sku + " can't be bought"));
		}
	}

	// For tests only: lets the next purchases of this product succeed.
	public static void SetPurchasableForTest(string productId)
	{
		_purchasable.Add(productId);
	}

	// For tests only: nothing purchasable, nothing owned, no pending answers, no listeners.
	public static void ResetForTest()
	{
		_purchasable.Clear();
		_owned.Clear();
		GoogleIABManager.ResetForTest();
	}
}
