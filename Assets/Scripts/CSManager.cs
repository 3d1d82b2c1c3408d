/*
 * Runs a scripted cut scene. Awake creates the UI prefabs, and Start checks the containers and
 * hides the screen. Update then drives the OnUpdate delegate inherited from ManagerBase through
 * three states: one idle frame, a single load of map, music and steps from
 * CutScenes/<NextStageName>, and per-frame playback. When the CutScenes object reports completion,
 * resources are released and ImmortalCon.NextFlag picks the next scene. Pausing or quitting writes
 * ContinueCutScene.dat, and resuming deletes it.
 */
using UnityEngine;
using System.IO;

public class CSManager : ManagerBase
{
	#region Field
	private CutScenes _cutScenes;
	#endregion
	
	
	
	
	
	#region MonoBehaviour Function

	private void Awake()
	{
		{
			string[] uiPrefabNames = {"Loading",
									  "CutSceneBar",
									  "DialogBox",
									  "GainItem",
									  "GainAccessory",
									  "ChoiceBox",
									  "PartyNoticeBox",
									  "ConfirmBox"};
		
			foreach (string prefName in uiPrefabNames)
			{
				// If any prefab fails to create, the loop stops and the app quits, so later names
				// in the list are never created.
				if (!AppHelper.CreateUIPrefab(prefName))
				{
					AppHelper.Quit();
				
					return;
				}
			}
		}
	}


	private void Start()
	{
		if (!AppHelper.CheckAllContainers())
		{
			AppHelper.Quit();
			
			return;
		}
		
		Players.Instance.BackupAllStatus();

		FIOController.Instance.FadeOutImmediately();
		MapController.Instance.gameObject.SetActive(true);

		// The state chain starts here; until then OnUpdate is null and Update only handles touch
		// and the back key.
		OnUpdate = OnUpdateWaitOneFrame;
	}


	private void Update()
	{
		// The state runs before TouchController here, the reverse of DSManager's order.
		if (OnUpdate != null)
		{
			OnUpdate();
		}
		
		TouchController.Instance.OnUpdate();

		CheckAndroidQuit();
	}
	
	
	private void OnApplicationQuit()
	{
		SaveLoadHelper.Save("ContinueCutScene.dat", null, true);
		
		Cleanup();
		
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}
	
	
	protected void OnApplicationPause(bool bPasued)
	{
		if (bPasued)
		{
			SaveLoadHelper.Save("ContinueCutScene.dat", null, true);
		}
		else
		{
			// On resume the file written at pause is removed, so it stays on disk only if the app
			// ends while paused or goes through OnApplicationQuit.
			if (File.Exists(AppHelper.GetDocumentsPath() + "ContinueCutScene.dat"))
			{
				File.Delete(AppHelper.GetDocumentsPath() + "ContinueCutScene.dat");
			}
		}
	}
	
	
	private void Cleanup()
	{
		// Called both at quit and before leaving the scene; clearing _cutScenes makes a second
		// call skip OnDestroy.
		if (_cutScenes != null) _cutScenes.OnDestroy();
		_cutScenes = null;
		
		CharCon.Instance.Clear();
		SoundCon.Instance.RemoveAll();
	}

	#endregion





	#region Member Function
	
	private void OnUpdateWaitOneFrame()
	{
		// Loading therefore begins on the second Update call after Start, not the first.
		OnUpdate = OnUpdateLoadCutScene;
	}
	
	
	private void OnUpdateLoadCutScene()
	{
		// Expected text layout: a map path line, a BGM name line, then the step data that
		// LoadCutScenes reads from the same reader.
		ImmortalCon.CurrentStageName = ImmortalCon.NextStageName;
		
		StringReader reader = AppHelper.StringReaderFromTextAsset("CutScenes/" + ImmortalCon.NextStageName);
		if (reader == null)
		{
			AppHelper.Quit();
			
			return;
		}
		
		if (!AppHelper.DoesHaveMoreData(reader, "GameSceneManager::mapPath"))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}

		if (!MapController.Instance.LoadMap(reader.ReadLine()))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}

		if (!AppHelper.DoesHaveMoreData(reader, "GameSceneManager::bgmName"))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}

		string bgmName = reader.ReadLine();
		
		
		_cutScenes = new CutScenes();
		if (_cutScenes == null)
		{
			AppHelper.Quit("Failed: _cutScenes = new CutScenes()");
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		
		if (!_cutScenes.LoadCutScenes(reader))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		
		reader.Close();










		// An empty BGM line skips music loading; a name that fails to load quits.
		if (bgmName != string.Empty)
		{
			AudioClip bgm = SoundCon.Instance.Load("BGMs/" + bgmName);
			if (bgm == null)
			{
				AppHelper.Quit("Failed: bgm = SoundCon.Instance.Load(Resources/BGMs/" + bgmName + ")");
				
				OnUpdate = null;
				
				return;
			}
			SoundCon.Instance.RegisterBGM(bgm);
			if (GameSettings.IsPlayingBGM)
			{
				SoundCon.Instance.PlayBGM();
			}
		}
		

		if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
		}
		else
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
		}


		Resources.UnloadUnusedAssets();


		OnUpdate = OnUpdateCutScene;
	}


	private void OnUpdateCutScene()
	{
		if (Input.GetKeyUp(KeyCode.S))
		{
			_cutScenes.SkipCutScene();
		}

		// A true result ends playback: resources are released first, then NextFlag picks a scene
		// by name, and any value not listed here loads Deploy.
		if (_cutScenes.OnUpdate())
		{
			Cleanup();
			
			if (ImmortalCon.NextFlag == 0)
			{
				Application.LoadLevel("CutScene");
			}
			else if (ImmortalCon.NextFlag == 1)
			{
				Application.LoadLevel("Game");
			}
			else if (ImmortalCon.NextFlag == 88)
			{
				Application.LoadLevel("EndingScene");
			}
			else if (ImmortalCon.NextFlag == 100)
			{
				Application.LoadLevel("Starter");
			}
			else if (ImmortalCon.NextFlag == 486)
			{
				Application.LoadLevel("TutorialDeploy");
			}
			else
			{
				Application.LoadLevel("Deploy");
			}

			OnUpdate = null;
		}
	}

	#endregion
}
