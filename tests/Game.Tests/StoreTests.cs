using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The store (StoreUIController) with the billing stand-in. The "Shop" prefabs aren't written, so
// the panels are built here with each wired field on a child object.
[Collection("Engine")]
public class StoreTests
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	[Fact]
	public void AsItStartsBillingListsProductsUnpaidAndAPurchaseFails()
	{
		TestEnv.Fresh();
		GoogleIAB.ResetForTest();
		StoreUIController store = OpenStore();

		string[] ids = ProductIds(store);
		Assert.Equal(2, ids.Length);
		Assert.EndsWith("level_fit_en", ids[0]);
		Assert.EndsWith("open_scenario_en", ids[1]);
		Tap();

		Assert.True(StoreMsgBoxController.Instance.IsPresent);
		Assert.Equal(0, PlayerPrefs.GetInt(ids[0], 0));
		Assert.Equal(0, PlayerPrefs.GetInt(ids[1], 0));
	}

	[Fact]
	public void APurchaseTheTestAllowsIsRecordedUnderItsIdAndOwnedOnesListAsPaid()
	{
		TestEnv.Fresh();
		GoogleIAB.ResetForTest();
		StoreUIController store = OpenStore();
		string[] ids = ProductIds(store);
		GoogleIAB.SetPurchasableForTest(ids[0]);
		Tap();

		Assert.Equal(1, PlayerPrefs.GetInt(ids[0], 0));
		Assert.Equal(0, PlayerPrefs.GetInt(ids[1], 0));

		// A new install (no PlayerPrefs) with the same account: the owned product lists as paid.
		UnityEngine.Object.DestroyImmediate(store.gameObject);
		TestEnv.Fresh();
		OpenStore();
		Assert.Equal(1, PlayerPrefs.GetInt(ids[0], 0));
		Assert.Equal(0, PlayerPrefs.GetInt(ids[1], 0));
	}

	// The product ids as the store asked billing for them, in list order.
	static string[] ProductIds(StoreUIController store)
	{
		return Array.ConvertAll(store.GetComponentsInChildren<StoreItemBoxController>(), b => b.ProductIdentifier);
	}

	// Builds the boot fonts, the message box and the store, starts billing as the title does,
	// then opens the store and lets billing answer.
	static StoreUIController OpenStore()
	{
		TouchController.Instance.OnStart();
		TouchController.Instance.IsLocked = false;
		GameObject boot = new GameObject("ControlTower");
		boot.SetActive(false);
		ControlTower tower = boot.AddComponent<ControlTower>();
		typeof(ControlTower).GetField("_instance", Fields).SetValue(null, tower);
		typeof(ControlTower).GetField("_fonts", Fields).SetValue(tower, new Font[4]);

		GameObject msg = new GameObject("ShopMessageBox");
		msg.SetActive(false);
		TestEnv.Wire(msg.AddComponent<StoreMsgBoxController>());
		msg.SetActive(true);

		// The item box prefab, kept under an inactive holder as a prefab asset is.
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		GameObject item = new GameObject("ItemBox");
		item.transform.parent = holder.transform;
		TestEnv.Wire(item.AddComponent<StoreItemBoxController>());
		foreach (GUITexture texture in item.GetComponentsInChildren<GUITexture>())
			texture.pixelInset = new Rect(0, 0, 100, 40);

		GameObject shop = new GameObject("Shop");
		shop.SetActive(false);
		StoreUIController store = shop.AddComponent<StoreUIController>();
		TestEnv.Wire(store);
		typeof(StoreUIController).GetField("_itemBoxPrefab", Fields).SetValue(store, item);
		shop.SetActive(true);

		GoogleIAB.init("key");
		StandIn.Frame();
		StandIn.Frame();
		store.Show(true);
		StandIn.Frame();
		return store;
	}

	// A tap on the first item's buy button, then a frame for billing's answer.
	static void Tap()
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			StandIn.SetTouches(new Touch(0, new Vector2(10, 10), phase));
			TouchController.Instance.OnUpdate();
			StandIn.Frame();
		}
		StandIn.SetTouches();
		TouchController.Instance.OnUpdate();
		StandIn.Frame();
	}
}
