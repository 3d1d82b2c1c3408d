using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// A battle of Games/Stage1 as the Game scene runs it: GSManager → Battle → rounds → victory → the
// next cut scene. The engine's prefabs aren't written, so they are built here and registered as assets.
[Collection("Engine")]
public class BattleRoundTests
{
	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	// A prefab asset: an object under an inactive holder, each component's serialized fields wired.
	static GameObject Prefab(Transform holder, string path, params Type[] types)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.transform.parent = holder;
		foreach (Type type in types)
		{
			Component c = go.AddComponent(type);
			if (c is MonoBehaviour)
				TestEnv.Wire(c);
		}
		if (path.Contains('/'))
			StandIn.AddAsset(path, go);
		return go;
	}

	// The Game scene's objects besides GSManager, and the prefabs its code loads.
	static void GameScene()
	{
		TestEnv.Boot();
		TestEnv.Map();
		new GameObject("FIO").AddComponent<FIOController>();
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraController>();
		new GameObject("Sound").AddComponent<SoundCon>();
		new GameObject("FightCam").AddComponent<Camera>().gameObject.AddComponent<FightCamController>();
		SceneResourceCon resources = new GameObject("SceneResource").AddComponent<SceneResourceCon>();
		TestEnv.Wire(resources);
		// One range material for each mix of the move, attack and buff reaches.
		resources.RangeMaterial = new Material[7];
		new GameObject("MagicCircle").AddComponent<Projector>().gameObject.AddComponent<MagicCircleController>();

		Transform holder = new GameObject("Prefabs").transform;
		holder.gameObject.SetActive(false);
		(string, Type)[] ui = {
			("Loading", typeof(LoadingTipController)), ("ConfirmBox", typeof(ConfirmBoxController)),
			("SaveFileIO", typeof(SaveFileIOController)), ("Option", typeof(OptionController)),
			("Condition", typeof(ConditionController)), ("GameMenu", typeof(MenuController)),
			("CamDirButtons", typeof(CamDirButtonsController)),
			("FightResult", typeof(ResultController)), ("BattleInfo", typeof(BattleInfoController)),
			("CounterEvade", typeof(CounterEvadeController)), ("LevelUp", typeof(LevelUpController)),
			("UnitInfo", typeof(UnitStatusController)), ("Victory", typeof(VictoryController)),
			("TurnList", typeof(TurnListController)), ("PointGroup", typeof(PointGroupController)),
			("SkillList", typeof(SkillListController)) };
		foreach ((string name, Type type) in ui)
			Prefab(holder, "Prefabs/UI/480p/" + name, type);
		Transform buttons = Prefab(holder, "Prefabs/UI/480p/FieldButtons").transform;
		foreach (Type type in new[] { typeof(DoneButtonController), typeof(CancelButtonController), typeof(InfoButtonController), typeof(MenuButtonController) })
			Prefab(buttons, type.Name, type);
		// The Done button covers the corner that Tap touches.
		GUITextureButtonController done = ((GUITextureButtonController[])Get(buttons.GetComponentsInChildren<DoneButtonController>()[0], "_buttons"))[0];
		((GUITexture)Get(done, "_button")).pixelInset = new Rect(0, 0, 100, 40);
		Prefab(holder, "Prefabs/UI/480p/AllSkillListElement", typeof(AllSkillListElementController));
		Prefab(holder, "Prefabs/UI/480p/SkillListElement", typeof(SkillListElementController));
		Set(((GameObject)Resources.Load("Prefabs/UI/480p/SaveFileIO")).GetComponent<SaveFileIOController>(), "_slotPrefab", Prefab(holder, "Slot", typeof(SaveFileIOSlotController)));
		Set(((GameObject)Resources.Load("Prefabs/UI/480p/PointGroup")).GetComponent<PointGroupController>(), "_prefab", Prefab(holder, "Point", typeof(TextMesh), typeof(MeshRenderer), typeof(PointController)));
		Prefab(holder, "Prefabs/Sundries/TargetArrow");
		Prefab(holder, "Prefabs/Sundries/UnitInfo", typeof(UnitInfoController));
		Prefab(holder, "Prefabs/Sundries/Shadow", typeof(MeshFilter), typeof(MeshRenderer), typeof(ShadowController));
		// The unit models: the idle, walk and run clips loop, the others play once.
		foreach (string path in new[] { "Players/Hero", "Players/Mage", "Enemies/Slime", "Enemies/GoblinArcher" })
		{
			Type controller = path.StartsWith("Players") ? typeof(PlayerController) : typeof(EnemyController);
			GameObject model = Prefab(holder, "Prefabs/Models/" + path, typeof(Animation), typeof(AniController), typeof(UnitSlotRegistry), controller);
			foreach (string clip in new[] { "Idle", "CBIdle", "Walk", "Run", "CBRun" })
				model.GetComponent<Animation>()[clip].wrapMode = WrapMode.Loop;
		}
	}

	[Fact]
	public void Stage1TakesTurnsByQuicknessItsEnemiesFollowTheirAIAndAWinGoesOnToTheNextCutScene()
	{
		TestEnv.Fresh();
		Application.LoadLevel("Game");
		StandIn.Frame();
		GameScene();
		Assert.True(AppHelper.CheckAllContainers());
		// The party as Deploy leaves it: Hero and Mage in the party and in the first two boxes.
		Players.Instance.Clear();
		PlatoonCon.Instance.New();
		foreach (int id in new[] { 0, 1 })
		{
			Player player = Players.Instance[Players.Instance.AddWithoutLoading(id)];
			player.IsPartyMember = true;
			PlatoonCon.Instance.Set(id, player);
		}
		ImmortalCon.NextStageName = "Stage1";
		ImmortalCon.NextFlag = 0;
		TouchController.Instance.OnStart();
		TouchController.Instance.IsLocked = false;

		GSManager manager = new GameObject("GSManager").AddComponent<GSManager>();
		Battle battle = null;
		Func<string> state = () => ((Delegate)Get(battle, "OnUpdateInternal"))?.Method.Name;
		Assert.True(Until(() => (battle = (Battle)Get(manager, "_battle")) != null && state() == "OnUpdateDisplayCondition", 300));
		// The win and lose conditions show until a tap.
		Tap();
		BattleSequence sequence = (BattleSequence)Get(battle, "_battleSequence");
		Assert.True(Until(() => sequence.GetCurrent() != null, 300));
		// Quickness 60 and 55 charge 3 a frame, the Slime's 50 charges 2: after 34 frames three units pass
		// 100 together and keep their list order, players first.
		Assert.Equal(new[] { "Hero102", "Mage102", "GoblinArcher102", "Slime68" },
			Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => sequence.Get(i).DefChar.ResourceName + sequence.Get(i).SequenceValue));

		// Each player's turn ends on Done (a wait); the turns go round until the Hero's second.
		List<string> turns = new List<string>();
		Assert.True(Until(() =>
		{
			if (state() == "OnUpdatePlayerTurn")
				Tap();
			if ((int)Get(battle, "_turnCount") > turns.Count)
				turns.Add(sequence.GetCurrent().DefChar.ResourceName);
			return turns.Count == 5;
		}, 900));
		Assert.Equal(new[] { "Hero", "Mage", "GoblinArcher", "Slime", "Hero" }, turns);
		// The archer waits (Range 4: no player is that near its start); the Slime (FreeWill) closes in.
		BattleField field = (BattleField)Get(battle, "_battleField");
		Enemy archer = (Enemy)CharCon.Instance.Find(1002), slime = (Enemy)CharCon.Instance.Find(1001);
		Assert.Equal(new[] { 4, 5, 2, 2 }, new[] { archer.PosX, archer.PosY, slime.PosX, slime.PosY });
		Assert.True(field.IsEnemy(2, 2));
		Assert.True(field.IsEmpty(2, 5));

		// The debug key S wins at once; GSManager then loads the stage's next cut scene.
		StandIn.SetKey(KeyCode.S, true);
		StandIn.Frame();
		StandIn.SetKey(KeyCode.S, false);
		Assert.True(Until(() => Application.loadedLevelName == "CutScene", 5));
		Assert.Equal("EndCut1", ImmortalCon.NextStageName);
	}

	// A touch that begins and ends in the screen's corner.
	static void Tap()
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			StandIn.SetTouches(new Touch(0, new Vector2(10, 10), phase));
			StandIn.Frame();
		}
		StandIn.SetTouches();
	}

	// Runs frames until done, at most maxFrames; false if it never was or the program quit.
	static bool Until(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !StandIn.HasQuit; i++)
		{
			StandIn.Frame();
			if (done())
				return true;
		}
		return false;
	}
}
