/*
 * Sets up the pre-battle deployment screen. Start wires the inventory containers, sets NextFlag to
 * 2 and starts the OnUpdate chain: one idle frame, a single load of Games/<NextStageName>, then a
 * state that only advances camera rotation. The load builds the map, lists party members in the
 * entry UI with must-have ones marked from BIMustHave, loads player and accessory resources, plays
 * a fixed BGM, centres the camera and shows the entry UI. Cleanup releases those resources and is
 * handed to the start-battle and save-loading controllers as a callback. BIMustHave resolves
 * player IDs from the stage file to Player objects.
 */
using UnityEngine;
using System.IO;

public class DSManager : ManagerBase
{
	#region Field
	// InvenAccessoryConController
	[SerializeField]
	private InvenAccessoryConController _accessoryCon;

	// AllSkillListElementConController
	[SerializeField]
	private AllSkillListElementConController _skillListElementCon;
	#endregion
	
	
	
	
	
	#region MonoBehaviour Function

	private void Awake()
	{
		{
			string[] uiPrefabNames = {"Loading",
									  "EntryMainButtons",
									  "Entry",
									  "InventoryStatus",
									  "ConfirmBox",
									  "SaveFileIO",
									  "AdjustLevels"};
		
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

		InventoryStatusController.Instance.SetContainer(_accessoryCon, _skillListElementCon);
		
		
		Players.Instance.BackupAllStatus();

		FIOController.Instance.FadeOutImmediately();
		MapController.Instance.gameObject.SetActive(true);
		
		// 2 is not one of the values CSManager tests, so a cut scene that ends with this value
		// still set goes to Deploy.
		ImmortalCon.NextFlag = 2;

		OnUpdate = OnUpdateWaitOneFrame;
	}


	private void Update()
	{
		// Touch input is processed before the state runs here, the reverse of CSManager and
		// ESManager.
		TouchController.Instance.OnUpdate();

		if (OnUpdate != null)
		{
			OnUpdate();
		}

		CheckAndroidQuit();
	}
	
	
	private void OnApplicationQuit()
	{
		// Quitting and pausing both save with false: the stage to resume is the one being deployed.
		SaveLoadHelper.Save("ContinueDeploy.dat", null, false);

		Cleanup();
		
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}
	
	
	protected void OnApplicationPause(bool bPasued)
	{
		if (bPasued)
		{
			SaveLoadHelper.Save("ContinueDeploy.dat", null, false);
		}
		else
		{
			if (File.Exists(AppHelper.GetDocumentsPath() + "ContinueDeploy.dat"))
			{
				File.Delete(AppHelper.GetDocumentsPath() + "ContinueDeploy.dat");
			}
		}
	}
	
	
	private void Cleanup()
	{
		AccessoryCon.Instance.ReleaseAllResources();
		Players.Instance.ReleaseAllResources();

		
		SoundCon.Instance.RemoveAll();
	}
	#endregion
	
	
	
	
	
	#region Member Function

	private void OnUpdateWaitOneFrame()
	{
		OnUpdate = OnUpdateLoadStageInfo;
	}
	
	
	private void OnUpdateLoadStageInfo()
	{
		// Line order in the stage file: map path, BGM name, opening cut scene name, next cut scene
		// name, three stage names, then the must-have block. Every read is checked, so a short
		// file quits instead of throwing.
		StringReader reader = AppHelper.StringReaderFromTextAsset("Games/" + ImmortalCon.NextStageName);
		if (reader == null)
		{
			AppHelper.Quit();
			
			return;
		}
		
		if (!AppHelper.DoesHaveMoreData(reader, "GSManager::mapPath"))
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
		
		
		if (!AppHelper.DoesHaveMoreData(reader, "GSManager::bgmName"))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}

		string bgmName = reader.ReadLine();
		
		
		if (!AppHelper.DoesHaveMoreData(reader, "GSManager::openingCutSceneName"))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		
		string openingCutSceneName = reader.ReadLine();
		
		
		if (!AppHelper.DoesHaveMoreData(reader, "GSManager::_nextCutSceneName"))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		
		string nextCutSceneName = reader.ReadLine();
  
		string[] stageName = new string[3];
		if (stageName == null)
		{
			AppHelper.Quit("Failed: stageName = new string[" + 3 + "]");
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		for (int i = 0; i < 3; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "GSManager::stageName[" + i + "]"))
			{
				AppHelper.Quit();
				
				OnUpdate = null;
			
				reader.Close();
				
				return;
			}

			stageName[i] = reader.ReadLine();
		}
		
		BIMustHave mustHave = new BIMustHave();
		if (mustHave == null)
		{
			AppHelper.Quit("Failed: mustHave = new BIMustHave()");
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}
		if (!mustHave.Load(reader))
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			reader.Close();
			
			return;
		}






		reader.Close();
		
		
		
		
		if (!Players.Instance.LoadAllResources())
		{
			AppHelper.Quit();
			
			OnUpdate = null;
			
			return;
		}





		// k numbers only the party members, so entry slots have no gaps, and j holds the matching
		// must-have index when one is found. Example: P0 (party), P1 (not party) and P2 (party,
		// must-have index 1) give Add at slot 0 for P0, then RegisterRequired(1) and Add at slot 1
		// with required true for P2.
		int k = 0;
		for (int i = 0; i < Players.Instance.Length; i++)
		{
			Player player = Players.Instance[i];
		
			if (player != null && player.IsPartyMember)
			{
				bool required = false;
				int j;
				for (j = 0; j < mustHave.Length; j++)
				{
					if (player.DefPlayer.ID == mustHave[j].DefPlayer.ID)
					{
						required = true;
						break;
					}
				}
				if (required)
				{
					EntryController.Instance.EntryBoxes.RegisterRequired(j, player.DefPlayer.SmallFace, player.DefPlayer.ID);
				}
				
				EntryController.Instance.Add(k, player.DefPlayer.ID, player.Level, player.Exp, player.DefPlayer.SmallFace, required);
				player.HidePlayer();

				k++;
			}
		}



		// The music here is always this fixed clip, whatever the stage file's BGM line holds.
		AudioClip bgm = SoundCon.Instance.Load("BGMs/bgm_splinter_hill");
		if (bgm == null)
		{
			AppHelper.Quit("Failed: bgm = SoundCon.Instance.Load(Resources/BGMs/bgm_splinter_hill");
			
			OnUpdate = null;
			
			return;
		}
		
		SoundCon.Instance.RegisterBGM(bgm);
		
		if (GameSettings.IsPlayingBGM)
		{
			SoundCon.Instance.PlayBGM();
		}

		
		
		
		
		if (!AccessoryCon.Instance.LoadAllResources())
		{
			AppHelper.Quit();
			
			return;
		}
		
		
		Resources.UnloadUnusedAssets();
		
		
		
		
		// Targets the middle of the map at ground level: a 20 by 30 map gives x 10 and z 15, with
		// y from the height sampled there.
		float camTargetX = MapController.Instance.Width * 0.5f;
		float camTargetZ = MapController.Instance.Height * 0.5f;
		Vector3 camTargetPos = new Vector3(camTargetX, 0f, camTargetZ);
		camTargetPos.y = MapController.Instance.SampleHeight(camTargetPos);
		
		CameraController.Instance.SetTargetPosImmediately(camTargetPos);
		CameraController.Instance.SetDistanceImmediately(16f);
		FIOController.Instance.FadeIn();
		
		
		// Both ways of leaving, starting the battle and loading a save, get Cleanup as a callback
		// so the resources loaded above can be released.
		EntryMainButtonsController.Instance.OnStartBattleCallback = Cleanup;
		
		LoadingTipController.Instance.Destroy();
		EntryMainButtonsController.Instance.Show(true);
		EntryController.Instance.Show(true);
		
		
		SaveFileIOController.Instance.StageName = stageName;
		SaveFileIOController.Instance.OnLoadingCallback = Cleanup;
		
		
		if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
		}
		else
		{
			MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
		}
		
		
		
		
		OnUpdate = OnUpdateCamRotate;
	}
	
	
	private void OnUpdateCamRotate()
	{
		CameraController.Instance.SetNextDirIfPossible();
	}
	#endregion
}


public class BIMustHave
{
	#region Field
	private Player[] _mustHavePlayers;
	#endregion
	
	
	
	
	
	#region Property
	/// <summary>
	/// Length and the indexer read the array filled by Load; it is null before Load succeeds and
	/// after OnDestroy.
	/// </summary>
	public int Length
	{
		get
		{
			return _mustHavePlayers.Length;
		}
	}
	
	
	public Player this[int i]
	{
		get
		{
			return _mustHavePlayers[i];
		}
	}
	#endregion





	#region Constructor
	public BIMustHave()
	{
		
	}
	#endregion
	
	
	
	
	
	#region Member Function

	public bool Load(StringReader reader)
	{
		if (!AppHelper.DoesHaveMoreData(reader, "BIMustHave::count"))
		{
			return false;
		}
		// Layout: a count line, then one player ID per line; int.Parse throws on non-numeric text,
		// and a count of 0 gives an empty list.
		int count = int.Parse(reader.ReadLine());

		int[] playerIDs = new int[count];
		if (playerIDs == null)
		{
			Debug.Log("Failed: playerIDs = new int[" + count + "]");
			
			return false;
		}
		for (int i = 0; i < playerIDs.Length; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "BIMustHave::playerIDs[" + i + "]"))
			{
				return false;
			}
			playerIDs[i] = int.Parse(reader.ReadLine());
		}
		
		_mustHavePlayers = new Player[count];
		if (_mustHavePlayers == null)
		{
			Debug.Log("Failed: _mustHavePlayers = new Player[" + count + "]");
			
			return false;
		}
		for (int i = 0; i < _mustHavePlayers.Length; i++)
		{
			// Every ID must match a player in Players or the whole load fails; each slot stores
			// what Players.Instance returns for that index.
			int index = Players.Instance.FindByID(playerIDs[i]);
			if (index == -1)
			{
				Debug.Log("Could not find a must-have player: " + playerIDs[i]);
				
				return false;
			}
			
			_mustHavePlayers[i] = Players.Instance[index];
		}
		
		return true;
	}
	
	
	public void OnDestroy()
	{
		if (_mustHavePlayers != null)
		{
			for (int i = 0; i < _mustHavePlayers.Length; i++)
			{
				_mustHavePlayers[i] = null;
			}

			_mustHavePlayers = null;
		}
	}
	#endregion
}
