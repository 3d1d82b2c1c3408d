using UnityEngine;
using System.IO;

/// <summary>
/// Manager of the "TutorialGame" scene: the battle scene of the tutorial. It runs the battle as
/// GSManager does, adds the advice box for the tutorial messages the battle code asks for, and
/// locks the field buttons while a message is up.
/// </summary>
public class TGSManager : ManagerBase
{
	#region Field
	private static TGSManager _instance;

	/// <summary>
	/// The twelve tutorial messages, indexed by the battle code's ShowDialog calls.
	/// </summary>
	[SerializeField]
	private string[] _tutorialMents;

	private Battle _battle;
	private string _nextCutSceneName;
	#endregion

	public static TGSManager Instance { get { return _instance; } }





	#region MonoBehaviour Function
	/// <summary>
	/// The battle panels of GSManager plus the advice box; the first one that fails quits the app.
	/// </summary>
	void Awake()
	{
		string[] names = {	"Loading",
							"ConfirmBox",
							"SaveFileIO",
							"Option",
							"Condition",
							"GameMenu",
							"FieldButtons",
							"CamDirButtons",
							"FightResult",
							"BattleInfo",
							"CounterEvade",
							"LevelUp",
							"UnitInfo",
							"Victory",
							"TurnList",
							"PointGroup",
							"SkillList",
							"AdviceBox" };

		foreach (string each in names)
		{
			if (!AppHelper.CreateUIPrefab(each))
			{
				AppHelper.Quit();
				return;
			}
		}

		_instance = this;
	}

	void Start()
	{
		if (!AppHelper.CheckAllContainers())
		{
			AppHelper.Quit();
			return;
		}

		FIOController.Instance.FadeOutImmediately();
		MapController.Instance.gameObject.SetActive(true);

		// Loading starts one frame after Start, as in GSManager.
		OnUpdate = OnUpdateWaitOneFrame;
	}

	void Update()
	{
		if (OnUpdate != null)
		{
			OnUpdate();
		}
		TouchController.Instance.OnUpdate();
		CheckAndroidQuit();
	}

	/// <summary>
	/// The tutorial writes no continue file, as saving is refused in the tutorial scenes.
	/// </summary>
	void OnApplicationQuit()
	{
		if (_battle != null)
		{
			Cleanup();
		}
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}
	#endregion





	#region Member Function
	/// <summary>
	/// mentIndex must be a valid index into the inspector-filled _tutorialMents.
	/// </summary>
	public void ShowDialog(int mentIndex)
	{
		AdviceBoxController.Instance.Show(_tutorialMents[mentIndex]);
	}

	/// <summary>
	/// Called by the advice box: false while a message is up, true once it is tapped away.
	/// </summary>
	public void EnableAllButtons(bool bEnabled)
	{
		DoneButtonController.Instance.EnableButtons(bEnabled);
		CancelButtonController.Instance.EnableButtons(bEnabled);
		InfoButtonController.Instance.EnableButtons(bEnabled);
		MenuButtonController.Instance.EnableButtons(bEnabled);
		CamDirButtonsController.Instance.EnableButtons(bEnabled);
	}

	private void Cleanup()
	{
		CharCon.Instance.Clear();
		SoundCon.Instance.RemoveAll();

		_battle.OnDestroy();
		_battle = null;
	}

	private void OnUpdateWaitOneFrame()
	{
		OnUpdate = OnUpdateLoadBattle;
	}

	/// <summary>
	/// The stage file is read as in GSManager: map path, BGM name, opening cut scene (ignored),
	/// next cut scene, three stage names, then the battle.
	/// </summary>
	private void OnUpdateLoadBattle()
	{
		StringReader reader = AppHelper.StringReaderFromTextAsset("Games/" + ImmortalCon.NextStageName);
		if (reader == null) { AppHelper.Quit(); OnUpdate = null; return; }

		if (!AppHelper.DoesHaveMoreData(reader, "TGSManager::mapPath")) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
		if (!MapController.Instance.LoadMap(reader.ReadLine())) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }

		if (!AppHelper.DoesHaveMoreData(reader, "TGSManager::bgmName")) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
		string bgmFileName = reader.ReadLine();

		if (!AppHelper.DoesHaveMoreData(reader, "TGSManager::openingCutSceneName")) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
		reader.ReadLine();

		if (!AppHelper.DoesHaveMoreData(reader, "TGSManager::_nextCutSceneName")) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
		_nextCutSceneName = reader.ReadLine();

		string[] stageName = new string[3];
		if (stageName == null) { AppHelper.Quit("Failed: stageName = new string[" + 3 + "]"); OnUpdate = null; reader.Close(); return; }
		for (int i = 0; i < 3; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "TGSManager::stageName[" + i + "]")) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
			stageName[i] = reader.ReadLine();
		}

		_battle = new Battle();
		if (_battle == null) { AppHelper.Quit("Failed: _battle = new Battle()"); OnUpdate = null; reader.Close(); return; }
		if (!_battle.Load(reader, ImmortalCon.NextStageName)) { AppHelper.Quit(); OnUpdate = null; reader.Close(); return; }
		reader.Close();

		if (bgmFileName != string.Empty)
		{
			AudioClip bgm = SoundCon.Instance.Load("BGMs/" + bgmFileName);
			if (bgm == null) { AppHelper.Quit("Failed: bgm = SoundCon.Instance.Load(Resources/BGMs/" + bgmFileName + ")"); OnUpdate = null; return; }
			SoundCon.Instance.RegisterBGM(bgm);

			if (GameSettings.IsPlayingBGM) { SoundCon.Instance.PlayBGM(); }
		}
		Resources.UnloadUnusedAssets();

		FIOController.Instance.FadeIn();

		ConditionController.Instance.StageNames = stageName;

		LoadingTipController.Instance.Destroy();

		if (GameSettings.DoesObstacleHaveTransparency)
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.TRANSPARENCY);
		}
		else if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
		}
		else
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
		}

		SaveFileIOController.Instance.StageName = stageName;
		SaveFileIOController.Instance.OnLoadingCallback = Cleanup;

		OnUpdate = OnUpdateBattle;
	}

	/// <summary>
	/// After the battle: 3 reloads a quick save in Game, 777 quits to the title, a victory plays
	/// the stage's next cut scene, and a defeat or restart goes back to the tutorial deploy.
	/// </summary>
	private void OnUpdateBattle()
	{
		if (_battle.OnUpdate())
		{
			bool wasVictory = _battle.DidVictory;

			Cleanup();

			if (ImmortalCon.NextFlag == 3) { Application.LoadLevel("Game"); }
			else if (ImmortalCon.NextFlag == 777) { Application.LoadLevel("Starter"); }
			else if (wasVictory) { ImmortalCon.NextStageName = _nextCutSceneName; Application.LoadLevel("CutScene"); }
			else { Application.LoadLevel("TutorialDeploy"); }

			OnUpdate = null;
		}
	}
	#endregion
}
