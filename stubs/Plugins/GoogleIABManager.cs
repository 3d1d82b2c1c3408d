// Stand-in for the outside Google Play billing plugin: the object that raises the billing
// service's answers as events. Answers posted by GoogleIAB are raised on the next Update.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	// The not-supported, failed-query, awaiting-verification and consume events are never raised
	// here: the stand-in has no such case.
#pragma warning disable 0414
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0414

	static readonly List<Action> _pending = new List<Action>();
	static GoogleIABManager _instance;

	internal static void Post(Action raise)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<GoogleIABManager>();
		}
		_pending.Add(raise);
	}

	internal static void ClearPending()
	{
		_pending.Clear();
	}

	// For tests: the engine stand-in's reset destroys objects without OnDisable, so their
	// handlers are dropped here.
	internal static void ResetForTest()
	{
		_pending.Clear();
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

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error);
	}

	void Update()
	{
		Action[] now = _pending.ToArray();
		_pending.Clear();
		foreach (Action raise in now)
			raise();
	}
}
