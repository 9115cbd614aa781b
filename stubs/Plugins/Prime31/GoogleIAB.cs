// Stand-in for Prime31's Google Play billing (GoogleIAB): a billing service that answers unpaid; only a test's own call (TestAllowNextPurchase) lets a purchase go through.
using System.Collections.Generic;

public static class GoogleIAB
{
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static bool allowNextPurchase;
	static int orderNumber;

	static string publicKey;
	static bool autoVerifySignatures;

	/// <summary>
	/// テスト用: 次の purchaseProduct を支払い済みとして通す (それ以外の購入はすべて失敗する)
	/// </summary>
	public static void TestAllowNextPurchase()
	{
		allowNextPurchase = true;
	}

	/// <summary>
	/// テスト用: 許可と所持中の購入を消す
	/// </summary>
	public static void TestReset()
	{
		allowNextPurchase = false;
		owned.Clear();
	}

	public static void init(string publicKey)
	{
		GoogleIAB.publicKey = publicKey;
		GoogleIABManager.Raise(() => GoogleIABManager.RaiseBillingSupported());
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		// The flag is stored, but no signature is ever checked here, whereas the real plugin
		// verifies purchases when it is set.
		autoVerifySignatures = shouldVerify;
	}

	/// <summary>
	/// This does nothing here, while the real plugin unbinds from the billing service.
	/// </summary>
	public static void unbindService()
	{
	}

	/// <summary>
	/// 商品の情報と、まだ消費していない購入を返す。価格はこのストアに無い (0)
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus) {
			infos.Add(new GoogleSkuInfo(sku));
		}
		GoogleIABManager.Raise(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, infos));
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!allowNextPurchase) {
			GoogleIABManager.Raise(() => GoogleIABManager.RaisePurchaseFailed("Purchase was not paid", 6));
			return;
		}
		allowNextPurchase = false;
		orderNumber++;
		GooglePurchase purchase = new GooglePurchase(sku, "GPA.TEST-" + orderNumber.ToString("0000"), developerPayload);
		owned.Add(purchase);
		GoogleIABManager.Raise(() => {
			GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null) {
			GoogleIABManager.Raise(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.Raise(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
	}
}
