using System;
using UnityEngine;
using Xunit;

// The store (StoreUIController) with the billing stand-in, and the two purchase gates on the Deploy
// screen. The prefabs aren't written, so the panels are built here with each wired field on a child object.
[Collection("Engine")]
public class StoreTests
{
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

	[Fact]
	public void LevelFitOpensTheStoreUntilBoughtThenRaisesThePartyBelowTheStageNumberToIt()
	{
		TestEnv.Fresh();
		GoogleIAB.ResetForTest();
		StoreUIController store = Deploy("Stage5");
		Player[] players = Array.ConvertAll(new[] { 0, 1, 2 }, id => Players.Instance[Players.Instance.FindByID(id)]);

		// Adjust levels, then yes: unpaid, the panel closes, the store lists its products and no level changes.
		Tap(510, 10);
		Assert.True(AdjustLevelsController.Instance.gameObject.activeSelf);
		Tap(610, 10);
		Assert.False(AdjustLevelsController.Instance.gameObject.activeSelf);
		Assert.Equal(2, ProductIds(store).Length);
		Assert.Equal(new[] { 2, 6, 1 }, Array.ConvertAll(players, p => p.Level));

		// Bought in the store: on quit the panel is back, and yes raises Hero (2) to 5 with 0 exp;
		// Mage (6, above the stage) and Archer (out of the party) keep level and exp.
		Buy(store, "level_fit_en");
		Assert.True(AdjustLevelsController.Instance.gameObject.activeSelf);
		Tap(610, 10);
		Assert.Equal(new[] { 5, 6, 1 }, Array.ConvertAll(players, p => p.Level));
		Assert.Equal(new[] { 0, 40, 0 }, Array.ConvertAll(players, p => p.Exp));
		Assert.True(EntryMainButtonsController.Instance.IsPresent);
	}

	[Fact]
	public void StartBattleAfterStage6AsksForTheScenarioUntilBoughtInsteadOfLoadingTheGame()
	{
		TestEnv.Fresh();
		GoogleIAB.ResetForTest();
		// Stage 6 is free: start battle fades out and loads the battle.
		Deploy("Stage6");
		Tap(410, 10);
		Assert.Equal("Game", Run(30));

		TestEnv.Fresh();
		GoogleIAB.ResetForTest();
		// Stage 7 unpaid: the deploy panels hide and the store's scenario prompt asks instead.
		StoreUIController store = Deploy("Stage7");
		store.OpenScenarioMent = "Open the scenario?";
		Tap(410, 10);
		Assert.Equal("Deploy", Run(30));
		Assert.False(EntryMainButtonsController.Instance.IsPresent);
		Assert.False(EntryController.Instance.IsPresent);
		Assert.True(StoreMsgBoxController.Instance.IsPresent);
		Assert.Equal(store.OpenScenarioMent, ((WordWrapController)TestEnv.Get(StoreMsgBoxController.Instance, "_message")).GUIText.text);

		// Yes opens the store; once bought and the store quit, the deploy panels are back and the battle starts.
		Tap(210, 10);
		Buy(store, "open_scenario_en");
		Assert.True(EntryMainButtonsController.Instance.IsPresent);
		Tap(410, 10);
		Assert.Equal("Game", Run(30));
	}

	// The product ids as the store asked billing for them, in list order.
	static string[] ProductIds(StoreUIController store)
	{
		return Array.ConvertAll(store.GetComponentsInChildren<StoreItemBoxController>(), b => b.ProductIdentifier);
	}

	// The Deploy scene as DSManager leaves it (DSManager.cs:29-35, 287-319, 371-376), without its map and stage
	// file: the store, the panels made from their prefabs, and the party in the entry grid with Hero in
	// the first box. Hero (level 2, 30 exp) and Mage (6, 40 exp) are in the party, Archer (1) is not.
	// Start battle is at x 400, adjust levels at 500, and the adjust levels' yes at 600.
	static StoreUIController Deploy(string stage)
	{
		Application.LoadLevel("Deploy");
		StandIn.Frame();
		StoreUIController store = Shop();
		Assert.True(AppHelper.CheckAllContainers());
		new GameObject("FIO").AddComponent<FIOController>();
		new GameObject("Sound").AddComponent<SoundCon>();

		Transform holder = new GameObject("Prefabs").transform;
		holder.gameObject.SetActive(false);
		GameObject main = TestEnv.Prefab(holder, "Prefabs/UI/480p/EntryMainButtons");
		GUITextureButtonController[] buttons = Array.ConvertAll(new int[5], i => TestEnv.Prefab(main.transform, "Button", typeof(GUITextureButtonController)).GetComponent<GUITextureButtonController>());
		TestEnv.Set(main.AddComponent<EntryMainButtonsController>(), "_buttons", buttons);
		Place(buttons[3], 400);
		Place(buttons[4], 500);
		GameObject entry = TestEnv.Prefab(holder, "Prefabs/UI/480p/Entry", typeof(EntryController));
		TestEnv.Set(entry.GetComponent<EntryController>(), "_partySlotPrefab", TestEnv.Prefab(holder, "PartySlot", typeof(PartySlotController)));
		TestEnv.Prefab(entry.transform, "FaceBox", typeof(FaceBoxController));
		TestEnv.Prefab(holder, "Prefabs/UI/480p/AdjustLevelsInfo", typeof(AdjustLevelsInfoController));
		Place(TestEnv.Prefab(holder, "Prefabs/UI/480p/AdjustLevels", typeof(AdjustLevelsController)).GetComponent<AdjustLevelsController>(), "_yes", 600);
		foreach (string name in new[] { "EntryMainButtons", "Entry", "AdjustLevels" })
			Assert.True(AppHelper.CreateUIPrefab(name));
		StandIn.Frame();

		Players.Instance.Clear();
		foreach ((int id, int level, int exp, bool party) in new[] { (0, 2, 30, true), (1, 6, 40, true), (2, 1, 0, false) })
		{
			Player player = Players.Instance[Players.Instance.AddWithoutLoading(id)];
			player.Level = level;
			player.AddExp(exp);
			player.IsPartyMember = party;
			if (party)
				EntryController.Instance.Add(id, id, level, exp, null, id == 0);
		}
		EntryController.Instance.EntryBoxes.RegisterRequired(0, null, 0);
		ImmortalCon.NextStageName = stage;
		EntryMainButtonsController.Instance.Show(true);
		EntryController.Instance.Show(true);
		StandIn.Frame();
		return store;
	}

	// Lets billing sell the product whose id ends so, taps its buy button, then the message box's OK
	// and the store's quit.
	static void Buy(StoreUIController store, string suffix)
	{
		int i = Array.FindIndex(ProductIds(store), id => id.EndsWith(suffix));
		GoogleIAB.SetPurchasableForTest(ProductIds(store)[i]);
		Tap(10, 110 - 50 * i);
		Tap(210, 10);
		Tap(110, 10);
	}

	// Runs frames, for a fade-out and a level load, and returns the level.
	static string Run(int frames)
	{
		for (int i = 0; i < frames; i++)
			StandIn.Frame();
		return Application.loadedLevelName;
	}

	// Builds the boot object, the message box and the store, and starts billing as the title does.
	// The first item box is at y 100-140, the second at 50-90; the store's quit button is at x 100,
	// the message box's yes and OK at 200 and its no at 300, all on the bottom edge.
	static StoreUIController Shop()
	{
		TouchController.Instance.OnStart();
		TouchController.Instance.IsLocked = false;
		TestEnv.Boot();

		GameObject msg = new GameObject("ShopMessageBox");
		msg.SetActive(false);
		StoreMsgBoxController box = msg.AddComponent<StoreMsgBoxController>();
		TestEnv.Wire(box);
		Place(box, "_yes", 200);
		Place(box, "_ok", 200);
		Place(box, "_no", 300);
		msg.SetActive(true);

		// The item box prefab, kept under an inactive holder as a prefab asset is.
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		GameObject item = TestEnv.Prefab(holder.transform, "ItemBox", typeof(StoreItemBoxController));
		foreach (GUITexture texture in item.GetComponentsInChildren<GUITexture>())
			texture.pixelInset = new Rect(0, 100, 100, 40);

		GameObject shop = new GameObject("Shop");
		shop.SetActive(false);
		StoreUIController store = shop.AddComponent<StoreUIController>();
		TestEnv.Wire(store);
		TestEnv.Set(store, "_itemBoxPrefab", item);
		TestEnv.Set(store, "_itemHeight", 50f);
		Place(store, "_quit", 100);
		shop.SetActive(true);

		GoogleIAB.init("key");
		StandIn.Frame();
		StandIn.Frame();
		return store;
	}

	// Opens the store and lets billing answer.
	static StoreUIController OpenStore()
	{
		StoreUIController store = Shop();
		store.Show(true);
		StandIn.Frame();
		return store;
	}

	// Puts the button in the owner's field at x on the bottom edge, where Tap(x + 10, 10) touches it.
	static void Place(object owner, string field, float x)
	{
		Place((GUITextureButtonController)TestEnv.Get(owner, field), x);
	}

	static void Place(GUITextureButtonController button, float x)
	{
		((GUITexture)TestEnv.Get(button, "_button")).pixelInset = new Rect(x, 0, 40, 40);
	}

	// A tap (by default on the first item's buy button), then a frame for billing's answer.
	static void Tap(float x = 10, float y = 110)
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			StandIn.SetTouches(new Touch(0, new Vector2(x, y), phase));
			TouchController.Instance.OnUpdate();
			StandIn.Frame();
		}
		StandIn.SetTouches();
		TouchController.Instance.OnUpdate();
		StandIn.Frame();
	}
}
