/*
 * Plays the cut scene run before the ending, using the same state chain as CSManager: an idle
 * frame, one load of map, music and steps from CutScenes/<NextStageName>, then per-frame playback
 * through CutScenes. It creates a smaller UI set that includes MentDlg. It saves
 * ContinueEndingScene.dat on pause or quit and removes that file on resume. When playback finishes
 * it releases resources and loads either EndingScene or Ending.
 */
using UnityEngine;
using System.IO;

public class ESManager : ManagerBase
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
									  "MentDlg",
									  "ConfirmBox"};
		
			foreach (string prefName in uiPrefabNames)
			{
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

		// Loading waits for OnUpdateWaitOneFrame, so it starts on the second Update call after
		// Start.
		OnUpdate = OnUpdateWaitOneFrame;
	}


	private void Update()
	{
		if (OnUpdate != null)
		{
			OnUpdate();
		}
		
		TouchController.Instance.OnUpdate();
		
		CheckAndroidQuit();
	}
	
	
	private void OnApplicationQuit()
	{
		SaveLoadHelper.Save("ContinueEndingScene.dat", null, true);

		Cleanup();
		
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}
	
	
	protected void OnApplicationPause(bool bPasued)
	{
		if (bPasued)
		{
			SaveLoadHelper.Save("ContinueEndingScene.dat", null, true);
		}
		else
		{
			if (File.Exists(AppHelper.GetDocumentsPath() + "ContinueEndingScene.dat"))
			{
				File.Delete(AppHelper.GetDocumentsPath() + "ContinueEndingScene.dat");
			}
		}
	}
	
	
	private void Cleanup()
	{
		if (_cutScenes != null) _cutScenes.OnDestroy();
		_cutScenes = null;
		
		CharCon.Instance.Clear();
		SoundCon.Instance.RemoveAll();
	}
	#endregion





	#region Member Function
	
	private void OnUpdateWaitOneFrame()
	{
		OnUpdate = OnUpdateLoadCutScene;
	}
	
	
	private void OnUpdateLoadCutScene()
	{
		// CurrentStageName changes before the file is read, so it holds the new name even if
		// loading then fails and quits.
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










		// With an empty BGM line no music is loaded in this scene.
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
		// The S key asks CutScenes to skip; playback then ends once its fade-out completes.
		if (Input.GetKeyUp(KeyCode.S))
		{
			_cutScenes.SkipCutScene();
		}

		if (_cutScenes.OnUpdate())
		{
			Cleanup();
			
			// NextFlag 88 loads EndingScene; every other value loads Ending.
			if (ImmortalCon.NextFlag == 88)
			{
				Application.LoadLevel("EndingScene");
			}
			else
			{
				Application.LoadLevel("Ending");
			}

			OnUpdate = null;
		}
	}

	#endregion
}
