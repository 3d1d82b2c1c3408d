/*
 * Drives a tutorial scene. Awake creates the required UI prefabs, and Start wires the inventory
 * containers, backs up player status and fades the screen out. After that, Update runs a chain of
 * per-frame steps through OnUpdate. After one idle frame, the load step reads the next stage's
 * text file, loads the map, players, BGM and accessories, fills the entry window and shows a
 * dialog. The last step rotates the camera and advances the tutorial. Every failure in the load
 * step quits through AppHelper.Quit and clears OnUpdate, which stops the chain.
 */
using UnityEngine;
using System.IO;

///////////////////////////////////////////////////////////////////////////////
// TDSManager.cs
///////////////////////////////////////////////////////////////////////////////
public class TDSManager: ManagerBase {
	private static TDSManager _instance = null;
	[SerializeField] private InvenAccessoryConController _accessoryCon = null;
	[SerializeField] private AllSkillListElementConController _skillListElementCon = null;
	[SerializeField] private string[] _tutorialMents = null;
	private bool _bFirstMent = false;
	
	public static TDSManager Instance {
		get { return _instance; }
	}
	
	void Awake() {
		// 필수 프리팹들을 찾을 수 있는지 체크한다.
		string[] prefabNames = new string[] {	"Loading",
												"EntryMainButtons",
												"Entry",
												"InventoryStatus",
												"ConfirmBox",
												"SaveFileIO",
												"AdjustLevels",
												"AdviceBox",
												"LongArrow",
												"SmallArrow"};
		
		// The first prefab that cannot be created stops the scene before Instance is set.
		foreach ( string prefabName in prefabNames ) {
			if ( !AppHelper.CreateUIPrefab( prefabName ) ) {
				AppHelper.Quit();
				return;
			}
		}
		
		_instance = this;
	}
	
	void Start() {
		if ( !AppHelper.CheckAllContainers() ) {
			AppHelper.Quit();
			return;
		}
		
		InventoryStatusController.Instance.SetContainer(
															_accessoryCon,
															_skillListElementCon);
		Players.Instance.BackupAllStatus();
		
		FIOController.Instance.FadeOutImmediately();
		MapController.Instance.gameObject.SetActive(true);
		
		// The chain begins with one idle frame before the stage file is read.
		OnUpdate = OnUpdateWaitOneFrame;
	}
	
	void Update() {
		// Touch state is refreshed before the current step runs, so each step sees this frame's
		// input.
		TouchController.Instance.OnUpdate();
		if ( OnUpdate != null ) OnUpdate();
		CheckAndroidQuit();
	}
	
	void OnApplicationQuit() {
		Cleanup();
		
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}
	
	void Cleanup() {
		AccessoryCon.Instance.ReleaseAllResources();
		Players.Instance.ReleaseAllResources();
		SoundCon.Instance.RemoveAll();
	}
	
	/// <summary>
	/// mentIndex must be a valid index into _tutorialMents.
	/// </summary>
	public void ShowDialog(int mentIndex) {
		AdviceBoxController.Instance.Show( _tutorialMents[mentIndex] );
	}

	void OnUpdateWaitOneFrame() {
		OnUpdate = OnUpdateLoadStageInfo;
	}
	
	void OnUpdateLoadStageInfo() {
		///////////////////////////////////////////////////////////////////////
		// 다음 스테이지에 대한 정보를 가지고 있는 텍스트 파일을 열어서 StringReader 객체를 생성한다.
		StringReader sr = AppHelper.StringReaderFromTextAsset( "Games/" + ImmortalCon.NextStageName );
		if ( sr == null ) {
			AppHelper.Quit();
			OnUpdate = null;
			return;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 맵 정보 텍스트파일에서 맵 정보 텍스트 파일의 경로를 읽고
		// 그 텍스트 파일을 열어서 맵을 로드한다.
		if ( !AppHelper.DoesHaveMoreData( sr, "GSManager::mapPath" ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		if ( !MapController.Instance.LoadMap( sr.ReadLine() ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}

		///////////////////////////////////////////////////////////////////////
		// BGM을 스테이지별로 하지 않기로 해서 안 쓰는 데이터이다.
		if ( !AppHelper.DoesHaveMoreData( sr, "GSManager::bgmName" ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		sr.ReadLine();

		///////////////////////////////////////////////////////////////////////
		// 오프닝 컷씬의 이름을 읽는다.
		if ( !AppHelper.DoesHaveMoreData( sr, "GSManager::openingCutSceneName" ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		sr.ReadLine();

		///////////////////////////////////////////////////////////////////////
		// 다음 컷씬의 이름을 읽는다.
		if ( !AppHelper.DoesHaveMoreData( sr, "GSManager::_nextCutSceneName" ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		sr.ReadLine();
		
		// 스테이지를 클리어하기 위해 거쳐야 할 스테이지들의 이름을 읽는다.
		string[] stageName = new string[3];
		if ( stageName == null ) {
			AppHelper.Quit( "Failed: stageName = new string[" + 3 + "]" );
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		// Exactly three stage names are read; they are passed to SaveFileIOController near the
		// end.
		for ( int i=0; i<3; ++i ) {
			if ( !AppHelper.DoesHaveMoreData( sr, "GSManager::stageName[" + i + "]" ) ) {
				AppHelper.Quit();
				OnUpdate = null;
				sr.Close();
				return;
			}
			
			stageName[i] = sr.ReadLine();
		}
		
		///////////////////////////////////////////////////////////////////////
		// 스테이지를 시작하기 위해 필요한 기체들에 대한 정보를 읽어들인다.
		BIMustHave mustHave = new BIMustHave();
		if ( mustHave == null ) {
			AppHelper.Quit( "Failed: mustHave = new BIMustHave()" );
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		// The must-have block is read from the same reader, which is closed right after.
		if ( !mustHave.Load( sr ) ) {
			AppHelper.Quit();
			OnUpdate = null;
			sr.Close();
			return;
		}
		
		sr.Close();
		
		if ( !Players.Instance.LoadAllResources() ) {
			AppHelper.Quit();
			OnUpdate = null;
			return;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 엔트리 윈도우에 필요한 정보를 입력하도록 한다.
		int ptrEntry = 0;
		for ( int i=0; i<Players.Instance.Length; ++i ) {
			Player player = Players.Instance[i];
			// Empty slots and non-party members get no entry. ptrEntry counts only the listed
			// members, so entry positions stay contiguous.
			if ( player == null || !player.IsPartyMember ) continue;

			///////////////////////////////////////////////////////////////////
			// 선결 캐릭터인지를 판단한다.
			bool bRequired = false;
			int j;
			// When a match is found, j is the must-have index used as the required slot. For
			// example, the second must-have character registers into slot 1.
			for ( j=0; j<mustHave.Length; ++j ) {
				if ( player.DefPlayer.ID != mustHave[j].DefPlayer.ID ) continue;
				bRequired = true;
				break;
			}
	
			///////////////////////////////////////////////////////////////////
			// 선결 캐릭터라면 등록 소스를 만들도록 한다.
			if ( bRequired ) {
				EntryController.Instance.EntryBoxes.RegisterRequired
				(
					j,
					player.DefPlayer.SmallFace,
					player.DefPlayer.ID
				);
			}
			
			///////////////////////////////////////////////////////////////////
			// 엔트리 윈도우들을 초기화한다.
			EntryController.Instance.Add
			(
				ptrEntry,
				player.DefPlayer.ID,
				player.Level,
				player.Exp,
				player.DefPlayer.SmallFace,
				bRequired
			);
			
			player.HidePlayer();
			
			++ptrEntry;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 스테이지에서 사용하는 BGM을 읽어들인다.
		AudioClip bgm = SoundCon.Instance.Load( "BGMs/bgm_splinter_hill" );
		if ( bgm == null ) {
			AppHelper.Quit( "Failed: bgm = SoundCon.Instance.Load(Resources/BGMs/bgm_splinter_hill" );
			OnUpdate = null;
			return;
		}
		
		SoundCon.Instance.RegisterBGM( bgm );
		if ( GameSettings.IsPlayingBGM ) SoundCon.Instance.PlayBGM();
		
		if ( !AccessoryCon.Instance.LoadAllResources() ) {
			AppHelper.Quit();
			OnUpdate = null;
			return;
		}
		
		// Runs after all loading, so assets nothing refers to any more can be freed.
		Resources.UnloadUnusedAssets();
		
		///////////////////////////////////////////////////////////////////////
		// 카메라의 목표 타겟 위치를 맵의 중간으로 설정한다.
		float posX = MapController.Instance.Width * 0.5f;
		float posZ = MapController.Instance.Height * 0.5f;
		
		Vector3 targetPos = new Vector3( posX, 0, posZ );
		targetPos.y = MapController.Instance.SampleHeight( targetPos );
		CameraController.Instance.SetTargetPosImmediately( targetPos );
		CameraController.Instance.SetDistanceImmediately( 16 );
		
		FIOController.Instance.FadeIn();
		
		// Cleanup runs when a battle starts or a save is loaded, releasing accessories, players
		// and sounds.
		EntryMainButtonsController.Instance.OnStartBattleCallback =
																			Cleanup;

		LoadingTipController.Instance.Destroy();
		EntryMainButtonsController.Instance.Show( true );
		EntryController.Instance.Show( true );
		
		SaveFileIOController.Instance.StageName = stageName;
		SaveFileIOController.Instance.OnLoadingCallback = Cleanup;
		
		// The obstacle material follows the settings: ALPHA for transparency, IGNORE_DEPTH
		// otherwise.
		if ( GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY ) {
			MapController.Instance.ChangeObstacleMaterialsAll( (int)eObstacleMaterial.ALPHA );
		} else {
			MapController.Instance.ChangeObstacleMaterialsAll( (int)eObstacleMaterial.IGNORE_DEPTH );
		}
		
		ShowDialog( 8 );
		OnUpdate = OnUpdateCamRotate;
	}
	
	void OnUpdateCamRotate() {
		CameraController.Instance.SetNextDirIfPossible();
		
		// The step-1 dialog waits for the fade-in and a closed advice box, and _bFirstMent makes
		// it appear only once.
		if( ImmortalCon.TutorialStep == 1
					&& !_bFirstMent
					&& !AdviceBoxController.Instance.IsPresent
					&& FIOController.Instance.IsFadeIn() ) {
			ShowDialog( 0 );
			ShortArrowController.Instance.Show( -189, 198 );
			_bFirstMent = true;
		}
		else if( ImmortalCon.TutorialStep == 4
					&&
					EntryController.Instance.EntryBoxes.GetRegistrationCount()
					== 3 ) {
			// Step 4 ends when three entry boxes are registered; the long arrow is hidden and the
			// tutorial moves to step 5.
			LongArrowController.Instance.Hide();
			ShowDialog( 5 );

			ImmortalCon.TutorialStep = 5;
		}
	}
}
