using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Slots, continue files and the battle's quick save (notes/data.md §6), on the data tables and a fresh persistent folder.
[Collection("Engine")]
public class SaveTests
{
	/// <summary>
	/// Instance members of any visibility, used both to set fields and to fetch private methods for
	/// Invoke.
	/// </summary>
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Sets a field that a prefab or a model load would fill in.
	static void Wire(object target, string field, object value)
	{
		// GetField on the runtime type doesn't return private fields declared on a base class, so
		// the loop climbs to the declaring type; a name no type declares ends in a
		// NullReferenceException once t passes object.
		System.Type t = target.GetType();
		while (t.GetField(field, Any | BindingFlags.DeclaredOnly) == null)
			t = t.BaseType;
		t.GetField(field, Any | BindingFlags.DeclaredOnly).SetValue(target, value);
	}

	/// <summary>
	/// Returns the persistent folder from Fresh; callers append "/" and a file name to reach the
	/// save files.
	/// </summary>
	static string Session(string level)
	{
		string data = TestEnv.Fresh();
		Application.LoadLevel(level);
		StandIn.Frame();
		TestEnv.Boot();
		// The data tables must all be loaded before Party looks up players and items.
		Assert.True(AppHelper.CheckAllContainers());
		Players.Instance.Clear();
		AccessoryCon.Instance.Clear();
		return data;
	}

	// The deploy screen's party: Hero (level 3 → 4, armour and accessory) in it, Archer out of it.
	static Player Party()
	{
		// On the emptied list Hero lands at index 0 and Archer at 1, which is where the load
		// asserts look for them.
		Player hero = Players.Instance[Players.Instance.AddWithoutLoading(0)];
		Players.Instance.AddWithoutLoading(2);
		hero.Level = 3;
		hero.AddExp(40);
		// Backup keeps level 3 and 40 exp as the old values, so after level 4 and 25 more exp the
		// hero reads back as 4, 65, 3, 40.
		hero.Backup();
		hero.Level = 4;
		hero.AddExp(25);
		hero.IsPartyMember = true;
		hero.LoadArmor(DefItemCon.Instance.Find(1));
		hero.LoadAccessory(DefItemCon.Instance.Find(2));
		// Reads back as a single accessory entry with owner 0 and item 2.
		AccessoryCon.Instance.Add(2, 0, false);
		Players.Instance.BackupAllStatus();
		return hero;
	}

	[Fact]
	public void SlotSavedInDeployShowsItsHeaderAndLoadsBack()
	{
		Session("Deploy");
		Party();
		ImmortalCon.IsEdwardDevil = true;
		ImmortalCon.NextStageName = "Stage1";
		Assert.True(SaveLoadHelper.Save("Save1.dat", new[] { "Kor", "Eng", "Jpn" }, false));

		// The list row, wired as its prefab would be.
		SaveFileIOSlotController slot = new GameObject("Slot").AddComponent<SaveFileIOSlotController>();
		GUIText name = new GameObject("StageName").AddComponent<GUIText>();
		GUIText date = new GameObject("DateTime").AddComponent<GUIText>();
		Wire(slot, "_stageName", name);
		Wire(slot, "_dateTime", date);
		// Slot 2 has no file, so its row shows the placeholder date.
		slot.Set(2);
		Assert.Equal("????.??.?? ??:??", date.text);
		slot.Set(1);
		Assert.Equal("Eng", name.text);
		Assert.Matches(@"^\d{4}\.\d\d\.\d\d\. \d\d:\d\d$", date.text);

		// Clearing the lists and flipping both stage values means every later assert can only pass
		// on values read from the file.
		Players.Instance.Clear();
		AccessoryCon.Instance.Clear();
		ImmortalCon.IsEdwardDevil = false;
		ImmortalCon.NextStageName = "DreamCut1";
		Assert.True(slot.Load(1));

		// 0 marks a save made in Deploy; the save made in Game in the next test reads back 1.
		Assert.Equal(0, slot.SaveFlag);
		Player hero = Players.Instance[0];
		Assert.Equal(new[] { 0, 4, 65, 3, 40 }, new[] { hero.DefPlayer.ID, hero.Level, hero.Exp, hero.OldLevel, hero.OldExp });
		// Party loads no weapon, so none comes back.
		Assert.Null(hero.ItemWeapon);
		Assert.Equal(1, hero.ItemArmor.ID);
		Assert.Equal(2, hero.ItemAccessory.ID);
		Assert.True(hero.IsPartyMember);
		Assert.Equal(2, Players.Instance[1].DefPlayer.ID);
		Assert.False(Players.Instance[1].IsPartyMember);
		Assert.Equal(1, AccessoryCon.Instance.Count);
		Assert.Equal(new[] { 0, 2 }, new[] { AccessoryCon.Instance[0].ownerID, AccessoryCon.Instance[0].itemID });
		Assert.True(ImmortalCon.IsEdwardDevil);
		Assert.Equal("Stage1", ImmortalCon.NextStageName);
	}

	[Fact]
	public void SaveOutsideDeployIsFlaggedAndATruncatedFileIsRefusedAndKept()
	{
		string path = Session("Game") + "/Save2.dat";
		Party();
		ImmortalCon.NextStageName = "Stage1";
		Assert.True(SaveLoadHelper.Save("Save2.dat", null, false));
		int flag;
		Assert.True(SaveLoadHelper.Load("Save2.dat", false, out flag));
		Assert.Equal(1, flag);

		string[] lines = File.ReadAllLines(path);
		// Dropping the last line makes the file too short for Load.
		File.WriteAllLines(path, lines.Take(lines.Length - 1));
		ImmortalCon.NextStageName = "DreamCut1";
		// A refused load keeps the file on disk and leaves NextStageName as it was, even with the
		// second argument true.
		Assert.False(SaveLoadHelper.Load("Save2.dat", true, out flag));
		Assert.True(File.Exists(path));
		Assert.Equal("DreamCut1", ImmortalCon.NextStageName);
	}

	[Fact]
	public void PauseInDeployWritesAContinueFileForTheStageBeingDeployed()
	{
		string path = Session("Deploy") + "/ContinueDeploy.dat";
		ImmortalCon.CurrentStageName = "DreamCut1";
		ImmortalCon.NextStageName = "Stage1";
		// Its Awake quits at the missing UI prefabs, and quitting saves too: that file goes first.
		new GameObject("DSManager").AddComponent<DSManager>();
		// Deleting the file written by the quit makes the one found after Pause come from pausing
		// alone.
		File.Delete(path);
		StandIn.Pause(true);
		Assert.True(File.Exists(path));

		// The title's Continue, as SSManager.OnUpdateContinue runs it, then loads Deploy with this stage.
		ImmortalCon.NextStageName = string.Empty;
		int flag;
		Assert.True(SaveLoadHelper.Load("ContinueDeploy.dat", true, out flag));
		Assert.Equal(0, flag);
		Assert.Equal("Stage1", ImmortalCon.NextStageName);
		// Loading with the second argument true removes the continue file after reading it.
		Assert.False(File.Exists(path));

		// After that load, pausing and resuming again leaves no continue file.
		StandIn.Pause(true);
		StandIn.Pause(false);
		Assert.False(File.Exists(path));
	}

	// Continue and the save screen's quick load at the title, as the Starter scene runs them: a file
	// that isn't a quick save is read once and the title comes back.
	[Fact]
	public void AContinueOrQuickLoadOfAFileThatIsNoQuickSaveGoesBackToTheTitle()
	{
		string data = Session("Starter");
		foreach (string name in new[] { "ContinueGame.dat", "QuickSave.dat" })
			File.WriteAllText(data + "/" + name, "checker\n[SaveOpener]\nStage1\n");
		new GameObject("FIO").AddComponent<FIOController>();
		new GameObject("Sound").AddComponent<SoundCon>();
		TestEnv.Map();
		Transform holder = new GameObject("Prefabs").transform;
		holder.gameObject.SetActive(false);
		foreach ((string name, System.Type type) in new[] { ("Title", typeof(TitleController)), ("Option", typeof(OptionController)), ("ConfirmBox", typeof(ConfirmBoxController)), ("SaveFileIO", typeof(SaveFileIOController)) })
			TestEnv.Prefab(holder, "Prefabs/UI/480p/" + name, type);
		// The SaveFileIO prefab's slot row is itself a registered prefab, set on the loaded asset
		// before SSManager creates the screen.
		TestEnv.Set(((GameObject)Resources.Load("Prefabs/UI/480p/SaveFileIO")).GetComponent<SaveFileIOController>(), "_slotPrefab", TestEnv.Prefab(holder, "Slot", typeof(SaveFileIOSlotController)));
		SSManager manager = new GameObject("SSManager").AddComponent<SSManager>();
		for (int i = 0; i < 30; i++) StandIn.Frame();
		// Thirty frames let SSManager start and the title pick up ContinueGame.dat as the file
		// Continue would read.
		Assert.Equal("ContinueGame.dat", TitleController.Instance.ContinueFileName);

		// Button 0 is the title button that TitleController enables only when a continue file
		// exists.
		typeof(SSManager).GetMethod("OnButton", Any).Invoke(manager, new object[] { 0 });
		for (int i = 0; i < 60; i++) StandIn.Frame();
		// A cleared OnUpdate together with the fader faded back in marks the return to the title.
		Assert.Null(TestEnv.Get(manager, "OnUpdate"));
		Assert.True(FIOController.Instance.IsFadeIn());

		SaveFileIOController screen = SaveFileIOController.Instance;
		screen.Show(false);
		for (int i = 0; i < 60; i++) StandIn.Frame();
		// Called with null as the save screen's quick load handler would be; afterwards the screen
		// is hidden and the level is still Starter.
		typeof(SaveFileIOController).GetMethod("OnSelectedQuickLoad", Any).Invoke(screen, new object[] { null });
		for (int i = 0; i < 60; i++) StandIn.Frame();
		Assert.Null(TestEnv.Get(screen, "OnUpdateInternal"));
		Assert.False(screen.gameObject.activeSelf);
		Assert.True(FIOController.Instance.IsFadeIn());
		Assert.Equal("Starter", Application.loadedLevelName);
	}

	/// <summary>
	/// A battle is put together from its private fields with one hero and one enemy, QuickSave
	/// writes its file, and PrepareQuickLoad must accept it by setting NextFlag to 3 and the stage
	/// name read from it.
	/// </summary>
	[Fact]
	public void QuickSaveIsAcceptedByItsChecksAndAMissingOrExtraBlockIsRefused()
	{
		string path = Session("Game") + "/QuickSave.dat";
		Player hero = Party();
		// The quick save reads the hero's character data through _defChar, which a model load
		// would otherwise fill.
		Wire(hero, "_defChar", hero.DefPlayer);
		Enemy slime = new Enemy();
		Assert.True(slime.Initialize());
		Wire(slime, "_defChar", DefCharCon.Instance.FindEnemy(100));
		Wire(slime, "_ai", new EnemyAI());
		slime.ObjID = 7;
		PlatoonCon.Instance.New();
		PlatoonCon.Instance.Set(0, hero);
		List<Player> players = new List<Player> { hero };
		List<Enemy> enemies = new List<Enemy> { slime };
		BattleSequence sequence = new BattleSequence();
		sequence.Startup(players, enemies);
		Battle battle = new Battle();
		Wire(battle, "_stageFileName", "Stage1");
		Wire(battle, "_players", players);
		Wire(battle, "_enemies", enemies);
		Wire(battle, "_battleSequence", sequence);
		MethodInfo prepare = typeof(Battle).GetMethod("PrepareQuickLoad", Any);
		typeof(Battle).GetMethod("QuickSave", Any).Invoke(battle, null);

		ImmortalCon.NextFlag = 0;
		ImmortalCon.NextStageName = "DreamCut1";
		// NextFlag and NextStageName are set to other values first, so 3 and "Stage1" show the
		// quick save was accepted.
		prepare.Invoke(battle, null);
		Assert.Equal(3, ImmortalCon.NextFlag);
		Assert.Equal("Stage1", ImmortalCon.NextStageName);

		// The accessory block (count, owner, item) precedes the turn order (5 lines), the turn count and the closer.
		List<string> lines = File.ReadAllLines(path).ToList();
		// The last ten lines are the 3 accessory lines, 5 turn order lines, 1 turn count line and
		// the closer, so at indexes the accessory count.
		int at = lines.Count - 10;
		// One accessory, owned by 0, item 2, as Party added it.
		Assert.Equal(new[] { "1", "0", "2" }, lines.GetRange(at, 3));
		foreach (bool extra in new[] { false, true })
		{
			List<string> broken = new List<string>(lines);
			if (extra)
				broken.InsertRange(at, lines.GetRange(at, 3));
			else
				broken.RemoveRange(at, 3);
			File.WriteAllLines(path, broken);
			ImmortalCon.NextFlag = 0;
			prepare.Invoke(battle, null);
			// Either way PrepareQuickLoad refuses the file and NextFlag keeps the 0 set before the
			// call.
			Assert.Equal(0, ImmortalCon.NextFlag);
		}
		// With no quick save at all the battle goes on as well.
		File.Delete(path);
		prepare.Invoke(battle, null);
		Assert.Equal(0, ImmortalCon.NextFlag);
	}
}
