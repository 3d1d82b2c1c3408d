/*
 * Drives cut scenes step by step with CutScenes.LoadCutScenes and OnUpdate, both from inline text
 * and from the shipped CutScenes assets, and runs the full new-game cut scene scene until it loads
 * the tutorial deploy. The inline scripts show the step format: a count of steps, then each step's
 * name followed by its own argument lines. The remaining tests build TitleController and
 * MenuBackController and check which continue file the title picks and how the menu backdrop
 * fades. Every test starts from TestEnv.Fresh.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SceneTests
{
	// What the CutScene scene holds besides its manager: the boot object, fader, camera, sound and map.
	static void CutSceneScene()
	{
		TestEnv.Boot();
		new GameObject("FIO").AddComponent<FIOController>();
		new GameObject("Camera").AddComponent<CameraController>();
		new GameObject("Sound").AddComponent<SoundCon>();
		TestEnv.Map();
	}

	/// <summary>
	/// OnUpdate is called before each frame, so a list that ends at once returns true without
	/// running a frame; false means maxFrames passed without an end.
	/// </summary>
	static bool Run(CutScenes cutScenes, int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (cutScenes.OnUpdate()) return true;
			StandIn.Frame();
		}
		return false;
	}

	[Fact]
	public void NewGameCutSceneRunsAndRoutesToTheTutorialDeploy()
	{
		string data = TestEnv.Fresh();
		// The UI prefabs CSManager creates are not written: this test's own resource root holds the
		// shipped text assets plus empty stand-ins for them.
		string root = Path.Combine(data, "Resources");
		foreach (string file in Directory.GetFiles(Path.Combine(TestEnv.Root, "Assets", "Resources"), "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(root, Path.GetRelativePath(Path.Combine(TestEnv.Root, "Assets", "Resources"), file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		Directory.CreateDirectory(Path.Combine(root, "Prefabs", "UI", "480p"));
		foreach (string name in new[] { "Loading", "CutSceneBar", "DialogBox", "GainItem", "GainAccessory", "ChoiceBox", "PartyNoticeBox", "ConfirmBox" })
			File.WriteAllText(Path.Combine(root, "Prefabs", "UI", "480p", name + ".prefab"), "");
		System.Environment.SetEnvironmentVariable("UNITY_RESOURCES_PATH", root);
		CutSceneScene();
		ImmortalCon.NextStageName = "TrainingCutScene";
		ImmortalCon.NextFlag = 0;

		new GameObject("CSManager").AddComponent<CSManager>();
		// loadedLevelName stays empty until the cut scene loads a level; 300 frames is the limit
		// before the asserts run.
		for (int i = 0; i < 300 && Application.loadedLevelName == ""; i++) StandIn.Frame();

		Assert.False(StandIn.HasQuit);
		Assert.Equal("TutorialDeploy", Application.loadedLevelName);
		// The stage named by NextStageName before the run becomes the current stage, and the cut
		// scene sets the next one.
		Assert.Equal("TrainingCutScene", ImmortalCon.CurrentStageName);
		Assert.Equal("Stage1", ImmortalCon.NextStageName);
		Assert.Equal(486, ImmortalCon.NextFlag);
	}

	[Fact]
	public void StepsRunInFileOrderOneWaitGroupAtATime()
	{
		TestEnv.Fresh();
		ImmortalCon.IsEdwardDevil = false;
		ImmortalCon.NextStageName = "DreamCut1";
		ImmortalCon.NextFlag = 0;
		CutScenes cutScenes = new CutScenes();
		Assert.True(cutScenes.LoadCutScenes(new StringReader(
			"6\nCutSceneTimeSkip\n1\nCutSceneWait\nCutSceneDevilEdward\nTrue\nCutSceneNextStage\nEndCut1\nCutSceneNext\n88\nCutSceneWait\n")));

		// The second group starts only once the time skip of the first has run out.
		Assert.False(Run(cutScenes, 29));
		Assert.False(ImmortalCon.IsEdwardDevil);
		Assert.Equal("DreamCut1", ImmortalCon.NextStageName);
		// Within five more frames the second group has applied all three values and the list
		// reports its end.
		Assert.True(Run(cutScenes, 5));
		Assert.True(ImmortalCon.IsEdwardDevil);
		Assert.Equal("EndCut1", ImmortalCon.NextStageName);
		Assert.Equal(88, ImmortalCon.NextFlag);

		// A last group with no wait after it runs to the end as well.
		cutScenes = new CutScenes();
		Assert.True(cutScenes.LoadCutScenes(new StringReader("2\nCutSceneDevilEdward\nFalse\nCutSceneNextStage\nStage1\n")));
		Assert.True(Run(cutScenes, 5));
		Assert.False(ImmortalCon.IsEdwardDevil);
		Assert.Equal("Stage1", ImmortalCon.NextStageName);
	}

	[Fact]
	public void StoryCutScenesEndOnTheirNextStageAndFlag()
	{
		TestEnv.Fresh();
		new GameObject("FIO").AddComponent<FIOController>();
		new GameObject("Camera").AddComponent<CameraController>();
		StandIn.Frame();
		foreach ((string name, string stage, int flag) in new[] { ("DreamCut1", "Stage1", 2), ("EndCut1", "DreamCut1", 100) })
		{
			StringReader reader = AppHelper.StringReaderFromTextAsset("CutScenes/" + name);
			// Each cut scene asset begins with a map path and a blank line, which are read off
			// before the reader reaches LoadCutScenes.
			Assert.Equal("Maps/Field1.txt", reader.ReadLine());
			Assert.Equal("", reader.ReadLine());
			CutScenes cutScenes = new CutScenes();
			Assert.True(cutScenes.LoadCutScenes(reader));
			// The fader is set to faded out at once before each run.
			FIOController.Instance.FadeOutImmediately();
			Assert.True(Run(cutScenes, 120));
			Assert.Equal(stage, ImmortalCon.NextStageName);
			Assert.Equal(flag, ImmortalCon.NextFlag);
		}
	}

	[Fact]
	public void AnUnknownStepOrAMissingLineFailsTheLoad()
	{
		TestEnv.Fresh();
		// An unknown step name fails the load; so does a count of 2 with only one step and no
		// argument line for it.
		Assert.False(new CutScenes().LoadCutScenes(new StringReader("1\nCutSceneDance\n")));
		Assert.False(new CutScenes().LoadCutScenes(new StringReader("2\nCutSceneNext\n")));
	}

	static TitleController Title(out GUITextureButtonController[] buttons)
	{
		GameObject go = new GameObject("Title");
		// Built inactive so that _buttons and _option are set before the title's Awake runs on
		// SetActive(true).
		go.SetActive(false);
		TitleController title = go.AddComponent<TitleController>();
		buttons = new GUITextureButtonController[6];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = new GameObject("Button").AddComponent<GUITextureButtonController>();
			TestEnv.Set(buttons[i], "_buttonTextures", new Texture[0]);
		}
		// Buttons 0 to 4 are the title's menu and button 5 its option button.
		TestEnv.Set(title, "_buttons", buttons[..5]);
		TestEnv.Set(title, "_option", buttons[5]);
		go.SetActive(true);
		StandIn.Frame();
		return title;
	}

	[Fact]
	public void TitleFindsTheNewestContinueFileAndOffersContinueOnlyThen()
	{
		TestEnv.Fresh();
		TitleController title = Title(out GUITextureButtonController[] buttons);
		// With no continue file the name is empty, Continue (button 0) is disabled and button 1
		// stays enabled.
		Assert.Equal(string.Empty, title.ContinueFileName);
		Assert.True(buttons[0].IsDisabled);
		Assert.False(buttons[1].IsDisabled);

		foreach (string name in new[] { "ContinueGame.dat", "ContinueCutScene.dat", "ContinueDeploy.dat" })
		{
			File.WriteAllText(AppHelper.GetDocumentsPath() + name, "");
			// The other two files are dated five minutes back, so ContinueDeploy.dat is the
			// newest; the files are empty, and only their names and times decide.
			if (name != "ContinueDeploy.dat") File.SetLastWriteTime(AppHelper.GetDocumentsPath() + name, System.DateTime.Now.AddMinutes(-5));
		}
		title = Title(out buttons);
		Assert.Equal("ContinueDeploy.dat", title.ContinueFileName);
		// The second title built replaces the first as Instance.
		Assert.Same(title, TitleController.Instance);
		Assert.False(buttons[0].IsDisabled);
	}

	[Fact]
	public void MenuBackdropDarkensThenClearsAndSwitchesOff()
	{
		TestEnv.Fresh();
		MenuBackController back = new GameObject("MenuBack").AddComponent<MenuBackController>();
		StandIn.Frame();
		// After its first frame the backdrop switches itself off.
		Assert.False(back.gameObject.activeSelf);

		back.FadeOut();
		for (int i = 0; i < 10; i++) StandIn.Frame();
		Assert.True(back.gameObject.activeSelf);
		// Ten frames after FadeOut it is on and darkened to alpha 0.5.
		Assert.Equal(0.5f, back.guiTexture.color.a);

		back.FadeIn();
		for (int i = 0; i < 10; i++) StandIn.Frame();
		Assert.False(back.gameObject.activeSelf);
	}
}
