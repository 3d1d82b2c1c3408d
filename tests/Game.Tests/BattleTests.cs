using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The battle grid as Battle uses it, over the map that GSManager loads for Games/Stage1. The map
// there is 6 x 6 with a rock on (3, 2) and (4, 2).
[Collection("Engine")]
public class BattleTests
{
	static MapController LoadMap(string mapPath)
	{
		TestEnv.Map();
		Assert.True(MapController.Instance.LoadMap(mapPath));
		return MapController.Instance;
	}

	// The stores that CheckAllContainers starts first; the items need the boot object.
	static void LoadDefinitions()
	{
		Assert.True(OccupationCon.Instance.Startup());
		Assert.True(CharSkillCon.Instance.Startup());
		Assert.True(DefCharCon.Instance.Startup());
		Assert.True(Players.Instance.Startup());
	}

	static BattleField NewField()
	{
		TestEnv.Fresh();
		LoadMap("Maps/Field1.txt");
		BattleField field = new BattleField();
		Assert.True(field.Startup());
		return field;
	}

	[Fact]
	public void Stage1LoadsItsMapAndPlacesItsUnitsOnFreeTiles()
	{
		TestEnv.Fresh();
		LoadDefinitions();
		Assert.NotEqual(-1, Players.Instance.AddWithoutLoading(0));

		// GSManager reads the map line and the header, then Battle.Load reads the rest.
		StringReader reader = AppHelper.StringReaderFromTextAsset("Games/Stage1");
		MapController map = LoadMap(reader.ReadLine());
		for (int i = 0; i < 6; i++)
		{
			reader.ReadLine();
		}
		BattleField field = new BattleField();
		Assert.True(field.Startup());
		Assert.Equal(6, field.MapWidth);
		Assert.False(field.IsEmpty(3, 2));
		Assert.False(field.IsEmpty(4, 2));
		Assert.True(field.IsEmpty(5, 2));
		Assert.Equal(50, MapSideController.Instance.GetComponent<MeshFilter>().sharedMesh.vertices.Length);

		BIMustHave mustHave = new BIMustHave();
		Assert.True(mustHave.Load(reader));
		BIPlayerPos playerPos = new BIPlayerPos();
		Assert.True(playerPos.Load(reader));
		for (int i = 0; i < 6; i++)
		{
			Position p = playerPos.GetPosition(i);
			Assert.True(field.IsEmpty(p.x, p.y));
			field.SetObstacle(p.x, p.y, BattleField.ObstacleKind.kPlayer);
		}
		int enemyCount = int.Parse(reader.ReadLine());
		List<EnemyAI.Category> categories = new List<EnemyAI.Category>();
		for (int i = 0; i < enemyCount; i++)
		{
			reader.ReadLine();
			Assert.NotNull(DefCharCon.Instance.FindEnemy(int.Parse(reader.ReadLine())));
			int x = int.Parse(reader.ReadLine());
			int y = int.Parse(reader.ReadLine());
			reader.ReadLine();
			EnemyAI ai = new EnemyAI();
			Assert.True(ai.Load(reader));
			categories.Add(ai.AI);
			Assert.True(field.IsEmpty(x, y));
			field.SetObstacle(x, y, BattleField.ObstacleKind.kEnemy);
			Assert.True(field.IsEnemy(x, y));
		}
		Assert.Equal(2, enemyCount);
		Assert.NotEqual(categories[0], categories[1]);

		BIWinCondition win = new BIWinCondition();
		Assert.True(win.Load(reader, mustHave));
		Assert.Equal(BIWinCondition.Category.kKillThemAll, win.Condition);
		// Lost the must-have player 0, the Hero. BILoseCondition turns the index into the id through
		// DefChar, which only a loaded model sets, so the two lines are read here.
		Assert.Equal((int)BILoseCondition.Category.kLostSpecificUnit, int.Parse(reader.ReadLine()));
		Assert.Equal(0, mustHave[int.Parse(reader.ReadLine())].DefPlayer.ID);
		Assert.Equal(-1, reader.Peek());
	}

	[Fact]
	public void ObstacleMaterialsFollowTheSetting()
	{
		TestEnv.Fresh();
		MapController map = LoadMap("Maps/Field1.txt");
		// The rock is a blank model; its part carries the materials as a model would.
		Transform rock = map.GetComponentsInChildren<Transform>()[1];
		rock.gameObject.AddComponent<MeshRenderer>();
		MaterialController part = rock.gameObject.AddComponent<MaterialController>();
		Material[] materials = { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
		typeof(MaterialController).GetField("_materials", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(part, materials);

		map.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
		Assert.Same(materials[2], rock.GetComponent<MeshRenderer>().material);
	}

	[Fact]
	public void ADestroyedMapLoadsAgainFromTheSamePath()
	{
		TestEnv.Fresh();
		MapController map = LoadMap("Maps/Field1.txt");
		map.Destroy();
		Assert.Null(map.SharedMesh);
		Assert.True(map.LoadMap("Maps/Field1.txt"));
		Assert.NotNull(map.SharedMesh);
		Assert.Equal(2, map.GetComponentsInChildren<Transform>().Length);
	}

	[Fact]
	public void MovableReachStopsAtObstaclesAndTheOtherSide()
	{
		BattleField field = NewField();
		field.SetObstacle(3, 1, BattleField.ObstacleKind.kPlayer);
		field.SetObstacle(4, 1, BattleField.ObstacleKind.kPlayer);
		field.SetObstacle(2, 1, BattleField.ObstacleKind.kEnemy);
		field.Clear();
		field.FindMovableReach(3, 1, 2, true);

		Assert.False(field.IsMovable(3, 1));
		Assert.True(field.IsMovable(2, 0));
		// (2, 2) is two steps away, but the rock and the enemy stand in both ways there.
		Assert.False(field.IsMovable(2, 2));
		Assert.False(field.IsMovable(2, 1));
		Assert.False(field.IsMovable(1, 1));
		// An ally is passed, but not stood on.
		Assert.False(field.IsMovable(4, 1));
		Assert.True(field.IsMovable(5, 1));
		Assert.False(field.IsMovable(-1, 1));

		// The enemy's own reach passes its side and stops at the players.
		field.FindMovableReach(2, 1, 2, false);
		Assert.False(field.IsMovable(3, 1));
		Assert.False(field.IsMovable(4, 1));
		Assert.True(field.IsMovable(1, 2));
	}

	[Fact]
	public void PathWalksRoundTheRockStepByStep()
	{
		BattleField field = NewField();
		field.SetObstacle(3, 1, BattleField.ObstacleKind.kPlayer);
		field.Clear();
		field.FindMovableReach(3, 1, 3, true);
		Assert.False(field.FindPath(3, 1, 3, 3));
		Assert.False(field.DoesHaveMorePathToGo());

		field.FindMovableReach(3, 1, 4, true);
		Assert.True(field.FindPath(3, 1, 3, 3));
		Position last = new Position(3, 1);
		int steps = 0;
		while (field.DoesHaveMorePathToGo())
		{
			Position next = field.GetCurrentTargetPos();
			Assert.Equal(1, Mathf.Abs(next.x - last.x) + Mathf.Abs(next.y - last.y));
			Assert.True(field.IsEmpty(next.x, next.y));
			last = next;
			steps++;
		}
		Assert.Equal(4, steps);
		Assert.Equal(3, last.x);
		Assert.Equal(3, last.y);

		// The highlights are laid over the terrain's vertex grid, up to its far corner.
		field.FindMovableReach(3, 1, 10, true);
		field.CreateMesh(BattleField.Reach.kMovable);
		field.DestroyAbleMeshes();
	}

	[Fact]
	public void AttackReachHonoursTheDisabledRangeAndTheDirection()
	{
		BattleField field = NewField();
		field.FindAttackableReach(2, 2, 3, 1);
		Assert.False(field.IsAttackable(2, 2));
		Assert.False(field.IsAttackable(2, 3));
		Assert.True(field.IsAttackable(3, 3));
		Assert.Equal(2, field.GetAttackRange(3, 3));
		Assert.True(field.IsAttackable(5, 2));
		Assert.Equal(3, field.GetAttackRange(5, 2));
		Assert.False(field.IsAttackable(5, 3));

		field.Clear();
		Assert.False(field.IsAttackable(3, 3));
		field.FindAttackableReach(0, 0, 2, DirDefs.CharDir.kEast);
		Assert.True(field.IsAttackable(1, 0));
		Assert.True(field.IsAttackable(2, 0));
		Assert.Equal(2, field.GetAttackRange(2, 0));
		Assert.False(field.IsAttackable(3, 0));
		Assert.False(field.IsAttackable(0, 0));
		Assert.False(field.IsAttackable(1, 1));
		// Off the map the line ends.
		field.FindAttackableReach(0, 0, 2, DirDefs.CharDir.kWest);
		Assert.False(field.IsAttackable(-1, 0));
	}

	[Fact]
	public void SkillAreasAndTheAIRangeMarkTheirTiles()
	{
		BattleField field = NewField();
		// A mass skill's area around its target: the chosen target itself is added by the caller.
		field.FindSkillRange(3, 3, 1, 0, BattleField.ReachFlag.kAttackable);
		Assert.True(field.IsAttackable(3, 4));
		Assert.True(field.IsAttackable(2, 3));
		Assert.False(field.IsAttackable(4, 4));
		Assert.False(field.IsBuffable(3, 4));

		field.Clear();
		field.FindCircularSkillRange(0, 0, 2, 0, BattleField.ReachFlag.kBuffable);
		Assert.True(field.IsBuffable(1, 1));
		Assert.True(field.IsBuffable(0, 2));
		Assert.Equal(2, field.GetBuffRange(1, 1));
		Assert.False(field.IsBuffable(2, 1));
		Assert.False(field.IsBuffable(0, 0));

		// The AI's range replaces only itself, and the reach it is tested with stays.
		field.FindMovableReach(0, 0, 1, false);
		field.FindRangeReach(5, 5, 1);
		field.FindRangeReach(0, 0, 1);
		Assert.True(field.IsInRange(1, 0));
		Assert.False(field.IsInRange(5, 5));
		Assert.True(field.IsMovable(1, 0));
		Assert.True(field.IsBuffable(1, 1));
	}

	[Fact]
	public void EveryHundredExpIsALevel()
	{
		TestEnv.Fresh();
		LoadDefinitions();
		Player player = new Player();
		Assert.True(player.InitializeWithoutLoading(0));
		int level = player.Level;
		player.AddExp(230);
		// Battle.CheckLevelup reads IsLevelUp until it says no, a level each time.
		Assert.True(player.IsLevelUp);
		Assert.True(player.IsLevelUp);
		Assert.False(player.IsLevelUp);
		Assert.Equal(level + 2, player.Level);
		Assert.Equal(30, player.Exp);
	}
}
