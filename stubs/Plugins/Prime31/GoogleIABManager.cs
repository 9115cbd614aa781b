// Stand-in for Prime31's GoogleIABManager: the billing events, raised on the player loop a frame after the call, as the store answers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// This event is never raised here, whereas the real plugin raises it when billing is
	/// unavailable.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	/// <summary>
	/// This event is never raised here either, so an inventory query in this stub always succeeds.
	/// </summary>
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager instance;
	readonly Queue<Action> pending = new Queue<Action>();

	internal static void Raise(Action raise)
	{
		if (instance == null) {
			GameObject owner = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(owner);
			instance = owner.AddComponent<GoogleIABManager>();
		}
		instance.pending.Enqueue(raise);
	}

	void Update()
	{
		int count = pending.Count;
		for (int i = 0; i < count; i++) {
			pending.Dequeue()();
		}
	}

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null) {
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) {
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null) {
			purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
		}
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null) {
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null) {
			purchaseFailedEvent(error, response);
		}
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) {
			consumePurchaseSucceededEvent(purchase);
		}
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null) {
			consumePurchaseFailedEvent(error);
		}
	}
}
