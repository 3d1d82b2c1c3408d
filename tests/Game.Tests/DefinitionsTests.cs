/*
 * Checks the definition tables and the code that reads them. One test loads the shipped tables
 * through CheckAllContainers and checks their counts and some entries, and another parses a skill
 * from text and works out its power for each effect. A copy of the skills table with its last line
 * cut must fail to start, and a particle object must call back once and remove itself. Each test
 * starts with TestEnv.Fresh, and the table tests need Boot's boot object before the stores load.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DefinitionsTests
{
	// The boot object as the start builds it: DefItem reads ControlTower's resolution for accessories.
	static void Boot()
	{
		TestEnv.Boot();
		Assert.True(AppHelper.CheckAllContainers());
	}

	[Fact]
	public void CheckAllContainersLoadsTheShippedTables()
	{
		TestEnv.Fresh();
		Boot();

		Assert.Equal(3, DefCharCon.Instance.GetCount(CharDefs.Category.kPlayer));
		Assert.Equal(2, DefCharCon.Instance.GetCount(CharDefs.Category.kEnemy));
		Assert.Equal(3, Players.Instance.Length);
		// Item ids 0, 1 and 2 are expected to be one weapon, one armor and one accessory, in that
		// order.
		Assert.Equal(new[] { DefItem.Category.kWeapon, DefItem.Category.kArmor, DefItem.Category.kAccessory },
			Array.ConvertAll(new[] { 0, 1, 2 }, id => DefItemCon.Instance.Find(id).ItemCategory));

		Skill fire = CharSkillCon.Instance.Find(2);
		Assert.Equal(new[] { SkillEffect.Category.kAttack, SkillEffect.Category.kCurse },
			Array.ConvertAll(fire.Effects, e => e.Kind));
		Assert.True(fire.Effects[0].IsMagicalEffect);
		Assert.IsType<SkillScreenplayUserAnimation>(fire.Effects[0].Screenplays[0]);
		Assert.Equal("Hit", Assert.IsType<SkillScreenplayTargetAnimation>(fire.Effects[0].Screenplays[1]).AniName);
		SkillEffectCurse curse = (SkillEffectCurse)fire.Effects[1];
		Assert.Equal(new[] { 30, 2, (int)Ability.Kind.kMagicalDefense }, new[] { curse.Probability, curse.Duration, curse.EffectAbility });

		DefPlayer mage = DefCharCon.Instance.FindPlayer(1);
		Assert.Equal("Mage", mage.Occupation.Names[0]);
		Assert.Equal(new[] { 0, 2, 3, 4 }, Array.ConvertAll(mage.Skills, s => s.Skill.ID));
	}

	// One skill read from text: a weapon-slot target particle and a skill-target particle before the
	// power lines; effect 0 averages Attack and HitPoint, effect 1 is capped, effect 2 has neither
	// screenplays nor masked abilities.
	[Fact]
	public void SkillPowerAveragesTheMaskedAbilitiesWeighsAndCaps()
	{
		TestEnv.Fresh();
		Boot();
		Func<string, string> effect = s => "EffectAttack\n100\nFalse\n2\n"
			+ "ScreenplayTargetParticle\nFalse\n3\nAssets/Resources/Prefabs/FX/Arrow.prefab\nTrue\n"
			+ "ScreenplaySkillTargetParticle\nTrue\n4\nAssets/Resources/Prefabs/FX/Burst.prefab\n" + s;
		Skill skill = new Skill();
		Assert.True(skill.Load(new StringReader("9\nT\nT\nT\nD\nD\nD\n0\nFalse\n0\nAttack\n\n1\n0\n0\n3\n"
			+ effect("5\n3\n500\n999\n") + effect("1\n0\n1000\n15\n") + "EffectAttack\n100\nFalse\n0\n0\n7\n500\n99\n")));
		Assert.True(((SkillScreenplayTargetParticle)skill.Effects[1].Screenplays[0]).DoesUseWeaponSlot);
		Assert.Equal(4, skill.Effects[1].Screenplays[1].Frame);

		Player hero = new Player();
		Assert.True(hero.InitializeWithoutLoading(0));		// level 0: Attack 20, HitPoint 100
		// Effect 0 traced: (20 + 100) / 2 = 60, then 60 * 500 / 1000 = 30, plus 3 gives 33.
		Assert.Equal(3 + (20 + 100) / 2 * 500 / 1000, SkillHelper.GetSkillPower(skill, 0, hero));
		// The expected 15 is the last of effect 1's power lines, its cap.
		Assert.Equal(15, SkillHelper.GetSkillPower(skill, 1, hero));
		// With no masked abilities, only the 7 is left, in the place that effect 0's 3 holds.
		Assert.Equal(7, SkillHelper.GetSkillPower(skill, 2, hero));
		// Ready on an effect with no screenplays must not throw.
		skill.Effects[2].Ready();
	}

	[Fact]
	public void TableThatEndsEarlyFailsItsLoad()
	{
		TestEnv.Fresh();
		string root = Path.Combine(Path.GetTempPath(), "game-defs-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Definitions"));
		string[] lines = File.ReadAllLines(Path.Combine(TestEnv.Root, "Assets", "Resources", "Definitions", "Skills.txt"));
		// The range drops the last line, so the table ends early.
		File.WriteAllLines(Path.Combine(root, "Definitions", "Skills.txt"), lines[..^1]);
		Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", root);

		// The nonpublic constructor gives a separate store, so the shared Instance is neither
		// started nor changed.
		CharSkillCon skills = (CharSkillCon)Activator.CreateInstance(typeof(CharSkillCon), true);
		Assert.False(skills.Startup());
		Assert.False(skills.IsInitialized);
	}

	[Fact]
	public void ParticleControllerCallsBackOnceAndRemovesItsObject()
	{
		TestEnv.Fresh();
		GameObject go = new GameObject("Effect");
		int calls = 0;
		go.AddComponent<ParticleController>().OnDestroyCallback = () => calls++;
		StandIn.Run(200);
		Assert.Equal(1, calls);
		// Unity's equality counts a destroyed object as null.
		Assert.True(go == null);
	}
}
