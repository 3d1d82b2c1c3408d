using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// A battle of Games/Stage1 as the Game scene runs it: GSManager → Battle → rounds → victory → the
// next cut scene; a player's attack; and the same battle as the TutorialGame scene runs it (TGSManager).
// The engine's prefabs aren't written, so they are built here and registered as assets.
[Collection("Engine")]
public class BattleRoundTests
{
	// The battle scene's objects besides its manager, the prefabs its code loads, and the party as
	// Deploy leaves it: Hero and Mage in the party and in the first two boxes, bound for Stage1.
	static void GameScene(string level)
	{
		Application.LoadLevel(level);
		StandIn.Frame();
		TestEnv.Boot();
		TestEnv.Map();
		new GameObject("FIO").AddComponent<FIOController>();
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraController>();
		new GameObject("Sound").AddComponent<SoundCon>();
		// The climax camera, its bloom wired before it wakes (it sets the HDR preset there).
		GameObject fightCam = new GameObject("FightCam");
		fightCam.SetActive(false);
		fightCam.AddComponent<Camera>();
		TestEnv.Set(fightCam.AddComponent<FightCamController>(), "_hdr", fightCam.AddComponent<BloomAndLensFlares>());
		fightCam.SetActive(true);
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
			TestEnv.Prefab(holder, "Prefabs/UI/480p/" + name, type);
		Transform buttons = TestEnv.Prefab(holder, "Prefabs/UI/480p/FieldButtons").transform;
		foreach (Type type in new[] { typeof(DoneButtonController), typeof(CancelButtonController), typeof(InfoButtonController), typeof(MenuButtonController) })
			TestEnv.Prefab(buttons, type.Name, type);
		// The Done button covers the corner that Tap touches.
		GUITextureButtonController done = ((GUITextureButtonController[])TestEnv.Get(buttons.GetComponentsInChildren<DoneButtonController>()[0], "_buttons"))[0];
		((GUITexture)TestEnv.Get(done, "_button")).pixelInset = new Rect(0, 0, 100, 40);
		// The skill list's window: 300 by 200 px at 500,200, with rows 50 px apart.
		SkillListController skillList = ((GameObject)Resources.Load("Prefabs/UI/480p/SkillList")).GetComponent<SkillListController>();
		TestEnv.Set(skillList, "_skillListElementHeight", 50f);
		TestEnv.Set(TestEnv.Get(skillList, "_camera"), "_clippingRect", new Rect(500, 200, 300, 200));
		TestEnv.Set(TestEnv.Get(skillList, "_camera"), "_slider", null);
		TestEnv.Prefab(holder, "Prefabs/UI/480p/AllSkillListElement", typeof(AllSkillListElementController));
		TestEnv.Prefab(holder, "Prefabs/UI/480p/SkillListElement", typeof(SkillListElementController));
		TestEnv.Set(((GameObject)Resources.Load("Prefabs/UI/480p/SaveFileIO")).GetComponent<SaveFileIOController>(), "_slotPrefab", TestEnv.Prefab(holder, "Slot", typeof(SaveFileIOSlotController)));
		// The damage numbers: their prefab, and a material for each kind (heal, damage, poison).
		PointGroupController points = ((GameObject)Resources.Load("Prefabs/UI/480p/PointGroup")).GetComponent<PointGroupController>();
		TestEnv.Set(points, "_prefab", TestEnv.Prefab(holder, "Point", typeof(TextMesh), typeof(MeshRenderer), typeof(PointController)));
		TestEnv.Set(points, "_materials", Array.ConvertAll(new int[3], i => new Material((Shader)null)));
		TestEnv.Prefab(holder, "Prefabs/Sundries/TargetArrow");
		TestEnv.Prefab(holder, "Prefabs/Sundries/UnitInfo", typeof(UnitInfoController));
		TestEnv.Prefab(holder, "Prefabs/Sundries/Shadow", typeof(MeshFilter), typeof(MeshRenderer), typeof(ShadowController));
		// The unit models: the idle, walk and run clips loop, the others play once.
		foreach (string path in new[] { "Players/Hero", "Players/Mage", "Enemies/Slime", "Enemies/GoblinArcher" })
		{
			Type controller = path.StartsWith("Players") ? typeof(PlayerController) : typeof(EnemyController);
			GameObject model = TestEnv.Prefab(holder, "Prefabs/Models/" + path, typeof(Animation), typeof(AniController), typeof(UnitSlotRegistry), controller);
			foreach (string clip in new[] { "Idle", "CBIdle", "Walk", "Run", "CBRun" })
				model.GetComponent<Animation>()[clip].wrapMode = WrapMode.Loop;
			// Its portrait in the battle info: a blank texture.
			StandIn.AddAsset("Textures/LargeFaces/480p/" + model.name, new Texture2D(2, 2, TextureFormat.ARGB32, false));
		}
		TestEnv.Prefab(holder, "Prefabs/UI/480p/AdviceBox", typeof(AdviceBoxController));

		Assert.True(AppHelper.CheckAllContainers());
		// A battle that an earlier test left running still holds its units.
		CharCon.Instance.Clear();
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
	}

	// Waits for the manager's battle to show its win and lose conditions, and taps them away.
	static Battle Begin(ManagerBase manager)
	{
		Battle battle = null;
		Assert.True(Until(() => (battle = (Battle)TestEnv.Get(manager, "_battle")) != null && State(battle) == "OnUpdateDisplayCondition", 300));
		Tap();
		return battle;
	}

	// The name of the step a battle or a turn is in.
	static string State(object owner)
	{
		return ((Delegate)TestEnv.Get(owner, "OnUpdateInternal"))?.Method.Name;
	}

	[Fact]
	public void Stage1TakesTurnsByQuicknessItsEnemiesFollowTheirAIAndAWinGoesOnToTheNextCutScene()
	{
		TestEnv.Fresh();
		GameScene("Game");
		Battle battle = Begin(new GameObject("GSManager").AddComponent<GSManager>());
		BattleSequence sequence = (BattleSequence)TestEnv.Get(battle, "_battleSequence");
		Assert.True(Until(() => sequence.GetCurrent() != null, 300));
		// Quickness 60 and 55 charge 3 a frame, the Slime's 50 charges 2: after 34 frames three units pass
		// 100 together and keep their list order, players first.
		Assert.Equal(new[] { "Hero102", "Mage102", "GoblinArcher102", "Slime68" },
			Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => sequence.Get(i).DefChar.ResourceName + sequence.Get(i).SequenceValue));

		// Each player's turn ends on Done (a wait), and Done lets the Slime's attack on the Hero go on:
		// the Hero could counter, but its player didn't choose to; the turns go round until the Hero's
		// second.
		List<string> turns = new List<string>();
		EnemyTurn enemyTurn = (EnemyTurn)TestEnv.Get(battle, "_enemyTurn");
		bool counterable = false, countered = false;
		Assert.True(Until(() =>
		{
			counterable |= State(enemyTurn) == "OnUpdateConfirmSkill" && (bool)TestEnv.Get(enemyTurn, "_bEnableCounter");
			if (State(battle) == "OnUpdatePlayerTurn" || State(enemyTurn) == "OnUpdateConfirmSkill")
				Tap();
			countered |= (bool)TestEnv.Get(enemyTurn, "_bCounter");
			if ((int)TestEnv.Get(battle, "_turnCount") > turns.Count)
				turns.Add(sequence.GetCurrent().DefChar.ResourceName);
			return turns.Count == 5;
		}, 900));
		Assert.Equal(new[] { "Hero", "Mage", "GoblinArcher", "Slime", "Hero" }, turns);
		Assert.True(counterable);
		Assert.False(countered);
		// The archer waits (Range 4: no player is that near its start); the Slime (FreeWill) closes in
		// beside the Hero at 0,4.
		BattleField field = (BattleField)TestEnv.Get(battle, "_battleField");
		Enemy archer = (Enemy)CharCon.Instance.Find(1002), slime = (Enemy)CharCon.Instance.Find(1001);
		Assert.Equal(new[] { 4, 5, 1, 4 }, new[] { archer.PosX, archer.PosY, slime.PosX, slime.PosY });
		Assert.True(field.IsEnemy(1, 4));
		Assert.True(field.IsEmpty(2, 5));

		// The debug key S wins at once; GSManager then loads the stage's next cut scene.
		StandIn.SetKey(KeyCode.S, true);
		StandIn.Frame();
		StandIn.SetKey(KeyCode.S, false);
		Assert.True(Until(() => Application.loadedLevelName == "CutScene", 5));
		Assert.Equal("EndCut1", ImmortalCon.NextStageName);
	}

	[Fact]
	public void TheTutorialBattleShowsItsAdviceLocksTheFieldButtonsUntilATapAndForcesTheFirstMove()
	{
		TestEnv.Fresh();
		GameScene("TutorialGame");
		// The step that the tutorial deploy's start button leaves.
		ImmortalCon.TutorialStep = 1;
		TGSManager manager = new GameObject("TGSManager").AddComponent<TGSManager>();
		string[] ments = new string[12];
		for (int i = 0; i < ments.Length; i++)
			ments[i] = "Ment" + i;
		TestEnv.Set(manager, "_tutorialMents", ments);
		Battle battle = Begin(manager);

		// The first player turn asks for message 0 and locks the field buttons while it shows.
		Assert.True(Until(() => State(battle) == "OnUpdatePlayerTurn", 300));
		AdviceBoxController advice = AdviceBoxController.Instance;
		WordWrapController text = (WordWrapController)TestEnv.Get(advice, "_text");
		GUITextureButtonController done = ((GUITextureButtonController[])TestEnv.Get(DoneButtonController.Instance, "_buttons"))[0];
		Assert.True(advice.IsPresent);
		Assert.Equal("Ment0", text.GUIText.text);
		Assert.Equal(2, ImmortalCon.TutorialStep);
		Assert.True(done.IsDisabled);
		Assert.True(SkillListController.Instance.IsDisabled);
		// A tap closes it and unlocks them.
		Tap(Screen.width / 2, Screen.height / 2);
		Assert.False(advice.IsPresent);
		Assert.False(done.IsDisabled);

		// The Hero, at 0,4, may only move to the tile east of the first enemy: another tile in reach
		// gives message 1 and the Hero stays.
		PlayerTurn turn = (PlayerTurn)TestEnv.Get(battle, "_playerTurn");
		Player hero = ((List<Player>)TestEnv.Get(battle, "_players"))[0];
		Assert.True(Until(() => State(turn) == "OnUpdateTouchPosition", 300));
		BattleField field = (BattleField)TestEnv.Get(battle, "_battleField");
		Assert.True(field.IsMovable(1, 1));
		TapTile(1, 1);
		Assert.True(advice.IsPresent);
		Assert.Equal("Ment1", text.GUIText.text);
		Assert.True(done.IsDisabled);
		Assert.Equal(new[] { 0, 4 }, new[] { hero.PosX, hero.PosY });
		Assert.Equal("OnUpdateTouchPosition", State(turn));
		Assert.Equal(2, ImmortalCon.TutorialStep);

		// The tile east of the Slime, 3,5, is taken: the Hero walks there, and message 2 asks for a
		// target (step 3). Picking the Slime then gives message 4 (step 4).
		Tap(Screen.width / 2, Screen.height / 2);
		Enemy slime = ((List<Enemy>)TestEnv.Get(battle, "_enemies"))[0];
		Assert.Equal(new[] { 2, 5 }, new[] { slime.PosX, slime.PosY });
		TapTile(3, 5);
		Assert.True(Until(() => State(turn) == "OnUpdateTouchSkillPosition", 300));
		Assert.Equal(new[] { 3, 5 }, new[] { hero.PosX, hero.PosY });
		Assert.True(field.IsPlayer(3, 5) && field.IsEmpty(0, 4));
		Assert.Equal("Ment2", text.GUIText.text);
		Assert.Equal(3, ImmortalCon.TutorialStep);
		Tap(Screen.width / 2, Screen.height / 2);
		TapTile(2, 5);
		Assert.Equal("OnUpdateConfirmSkill", State(turn));
		Assert.Equal("Ment4", text.GUIText.text);
		Assert.Equal(4, ImmortalCon.TutorialStep);
	}

	[Fact]
	public void APlayerTapsAnEnemyInReachChoosesASkillAndItsAttackCostsTheEnemyHPAndEarnsExp()
	{
		TestEnv.Fresh();
		StandIn.Seed(1);
		GameScene("Game");
		Battle battle = Begin(new GameObject("GSManager").AddComponent<GSManager>());
		// The first four turns go as in the first test; the Slime has come to 1,4 by the Hero's second.
		PlayerTurn turn = (PlayerTurn)TestEnv.Get(battle, "_playerTurn");
		EnemyTurn enemyTurn = (EnemyTurn)TestEnv.Get(battle, "_enemyTurn");
		Assert.True(Until(() =>
		{
			if (State(battle) == "OnUpdatePlayerTurn" && (int)TestEnv.Get(battle, "_turnCount") < 5 || State(enemyTurn) == "OnUpdateConfirmSkill")
				Tap();
			return State(turn) == "OnUpdateTouchPosition" && (int)TestEnv.Get(battle, "_turnCount") == 5;
		}, 900));
		Player hero = ((List<Player>)TestEnv.Get(battle, "_players"))[0];
		Enemy slime = (Enemy)CharCon.Instance.Find(1001);
		Assert.Equal(new[] { 0, 4, 1, 4 }, new[] { hero.PosX, hero.PosY, slime.PosX, slime.PosY });

		// A tap on a free tile in reach moves the Hero there, beside the Slime; a tap on the Slime then
		// shows the battle info and the list of the skills that reach it.
		TapTile(1, 5);
		Assert.True(Until(() => State(turn) == "OnUpdateTouchSkillPosition", 300));
		Assert.Equal(new[] { 1, 5 }, new[] { hero.PosX, hero.PosY });
		TapTile(1, 4);
		Assert.Equal("OnUpdateConfirmSkill", State(turn));
		Assert.True(Until(() => SkillListController.Instance.gameObject.activeSelf, 300));
		// A tap just under the top of the list's window picks its first row, the Attack.
		Tap(650, 390);
		Skill attack = BattleInfoController.Instance.SelectedSkill;
		Assert.Equal("Attack", attack.Name);
		int point = SkillHelper.GetAttackPoint(attack, hero, slime, 0), hp = slime.HP, leftExp = slime.LeftExp;

		// Done confirms it; the screenplays run and the turn ends. With this seed the attack hits, not
		// critically: the damage is the attack point times a roll of 0.8 to 1.2.
		Assert.True(Until(() => { Tap(); return State(turn) != "OnUpdateConfirmSkill"; }, 60));
		Assert.True(Until(() => State(battle) != "OnUpdatePlayerTurn", 600));
		Assert.False(slime.IsEvaded || slime.DoesHitCritical);
		int damage = hp - slime.HP;
		Assert.InRange(damage, (int)(point * 0.8f), (int)(point * 1.2f));
		// Exp: half the Slime's exp in proportion to the damage, taken from what it has left, and half
		// as much again for the Slime's level above the Hero's.
		int exp = Math.Max(1, slime.DefEnemy.Exp / 2 * damage / slime.DefEnemy.Ability[Ability.Kind.kHitPoint]);
		Assert.Equal(leftExp - exp, slime.LeftExp);
		Assert.Equal(1, slime.Level - hero.Level);
		Assert.Equal(exp + exp / 2, hero.Exp);
	}

	// The battle's units once Battle has placed them: the Hero beside the Slime at 2,5.
	static Battle Placed(out Player hero, out Enemy slime)
	{
		TestEnv.Fresh();
		GameScene("Game");
		Battle battle = Begin(new GameObject("GSManager").AddComponent<GSManager>());
		hero = ((List<Player>)TestEnv.Get(battle, "_players"))[0];
		slime = (Enemy)CharCon.Instance.Find(1001);
		hero.ArmedVehicleController.SetImmediately(1, 5, DirDefs.CharDir.kEast);
		return battle;
	}

	[Fact]
	public void EffectsKeepTheirOwnValuesAndABattleStartsAtTheRealMaximum()
	{
		Placed(out Player hero, out Enemy slime);
		// A curse that outlasts a poison keeps its -5 on Attack when the poison ends.
		int attack = hero.GetCurrentAbility(Ability.Kind.kAttack);
		hero.SetCursing((int)Ability.Kind.kAttack, 5, 3);
		hero.SetInfection(1, 1);
		hero.UpdateMagicalEffects();
		Assert.Equal(attack - 5, hero.GetCurrentAbility(Ability.Kind.kAttack));

		// A blessing on HP left from the last battle is gone, and the HP is the maximum without it.
		hero.SetBlessing((int)Ability.Kind.kHitPoint, 30, 3);
		hero.ReadyForBattle(1, 5, DirDefs.CharDir.kEast);
		Assert.Equal(hero.GetCurrentAbility(Ability.Kind.kHitPoint), hero.HP);
	}

	[Fact]
	public void APushedEnemyStaysAnEnemyOnItsNewTileAndHittingAnAllyEarnsNoExp()
	{
		Battle battle = Placed(out Player hero, out Enemy slime);
		BattleField field = (BattleField)TestEnv.Get(battle, "_battleField");
		Skill push = new Skill();
		Assert.True(push.Load(new System.IO.StringReader("9\nT\nT\nT\nD\nD\nD\n0\nFalse\n0\nAttack\n\n1\n0\n0\n1\n"
			+ "EffectAttackWithPush\n100\nFalse\n1\nScreenplayTargetAnimation\nFalse\n0\nHit\n1\n0\n1000\n99\n")));
		slime.Stimulation = 10;
		push.Effects[0].Screenplays[0].Start(hero, new List<UnitInfo> { slime }, push, field);
		Assert.True(field.IsEnemy(3, 5));
		Assert.True(field.IsEmpty(2, 5));

		// Exp is worked out for the enemies that a player's attack hurts; an ally hurt earns nothing.
		int exp = hero.Exp;
		typeof(UnitTurn).GetMethod("CalcExp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(TestEnv.Get(battle, "_playerTurn"), new object[] { hero, null, hero.HP });
		Assert.Equal(exp, hero.Exp);
	}

	[Fact]
	public void AUnitWalksAtItsGroundSpeedEndsItsClipAndReloadsOneWeapon()
	{
		Placed(out Player hero, out Enemy slime);
		// From 3 units up, a walk at 3 a second covers a tenth of a tile a frame.
		VehicleController walker = hero.ArmedVehicleController;
		walker.Transform.position = new Vector3(1.5f, 3f, 5.5f);
		walker.SetTargetPos(new Vector3(1.5f, 0f, 1.5f), false, 3f);
		StandIn.Frame();
		Assert.Equal(5.4f, walker.Transform.position.z, 3);

		// A one-shot clip calls back when it ends and the unit goes back to its base clip.
		bool completed = false;
		walker.AniController.SetAnimation("Attack");
		walker.AniController.OnCompleteAniCallback = () => completed = true;
		Assert.True(Until(() => completed, 60));

		// Loading the Hero's resources again replaces its sword, and the old one is gone.
		Transform holder = new GameObject("Weapons").transform;
		holder.gameObject.SetActive(false);
		TestEnv.Prefab(holder, "Prefabs/Items/Weapons/Sword");
		Assert.True(hero.LoadWeapon(DefItemCon.Instance.Find(0)));
		GameObject sword = (GameObject)TestEnv.Get(hero, "_mainWeapon");
		Assert.True(hero.LoadResources());
		Assert.True(sword == null);
		Assert.True((GameObject)TestEnv.Get(hero, "_mainWeapon") != null);
	}

	// A touch that begins and ends at a screen point, by default in the corner.
	static void Tap(float x = 10, float y = 10)
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			StandIn.SetTouches(new Touch(0, new Vector2(x, y), phase));
			StandIn.Frame();
		}
		StandIn.SetTouches();
	}

	// Centres the main camera on a tile's centre, on the diagonal that its two triangles share, and
	// taps the middle of the screen, whose ray falls on that point. The battle reads the touch a
	// frame after the panels do.
	static void TapTile(int x, int y)
	{
		Vector3 tile = new Vector3(x + 0.5f, 0, y + 0.5f);
		tile.y = MapController.Instance.SampleHeight(tile);
		CameraController.Instance.SetTargetPosImmediately(tile);
		Tap(Screen.width / 2, Screen.height / 2);
		StandIn.Frame();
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
