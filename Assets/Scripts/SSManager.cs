/*
 * Runs the title scene. Awake builds the title, option, confirm and save-file UI prefabs, and
 * Start wires their callbacks, checks the containers and starts music and the fade-in. A title
 * button either opens a panel or resets game state, starts a fade-out and installs an OnUpdate
 * handler that Update calls each frame; that handler waits for the fade-out to finish, clears
 * itself and loads the next scene. For Continue, the continue file name chooses the scene, and any
 * name other than three fixed ones is read as a quick save whose second line names the stage.
 */
using UnityEngine;
using System.IO;

public class SSManager : ManagerBase
{
#region フィールド変数
	[SerializeField]
	private AudioClip 		_bgm						= null;
#endregion フィールド変数
	
#region メソッド
#region 初期化
	void Awake()
	{
		// Create Container Part
		if( !AppHelper.CreateUIPrefab( "Title" ) )
		{
			// Any prefab that fails to build quits the application before the later ones are
			// tried.
			AppHelper.Quit();
			return;
		}
		
		if( !AppHelper.CreateUIPrefab( "Option" ) )
		{
			AppHelper.Quit();
			return;
		}
		
		if( !AppHelper.CreateUIPrefab( "ConfirmBox" ) )
		{
			AppHelper.Quit();
			return;
		}
		
		if( !AppHelper.CreateUIPrefab( "SaveFileIO" ) )
		{
			AppHelper.Quit();
			return;
		}

	}

	void Start()
	{
		// Runs in Start, after the Awake above has created the UI prefabs.
		TitleController.Instance.OnButtonCallback = new OnButtonDelegate( OnButton );
		SaveFileIOController.Instance.OnLoadingCallback = new OnWhateverDelegate( OnLoading );
		
		////////////////////////////
		// コンテナ群のチェック
		if( !AppHelper.CheckAllContainers() )
		{
			AppHelper.Quit();
			return;
		}
		
		////////////////////////////
		// BGMを鳴らす
		TouchController.Instance.MinMoveCheck = ControlTower.Instance.GetMinMoveCheck();
	
		if ( GameSettings.IsPlayingBGM == true )
			SoundCon.Instance.PlayBGM( _bgm );
		
		////////////////////////////
		// Fade制御
		FIOController.Instance.FadeOutImmediately();
		FIOController.Instance.FadeIn();
		
		////////////////////////////
		// 課金処理
		
		// 公開鍵
		string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		GoogleIAB.init( publicKey );
		
		// The map is hidden while the title is shown.
		MapController.Instance.gameObject.SetActive( false );

	}
	
	void Update()
	{
		// OnUpdate stays null until a title button installs a handler, and each handler clears it
		// again once its fade-out completes.
		if( OnUpdate != null )
		{
			OnUpdate();
		}
		
		// The touch controller is ticked from here each frame.
		TouchController.Instance.OnUpdate();
	
		CheckAndroidQuit();
	}

	void OnApplicationQuit()
	{
		MapController.Instance.Destroy();
		MapSideController.Instance.Destroy();
	}

#endregion 初期化
#region タイトルコントローラコールバック
	void OnButton( int index )
	{
		if ( index == 0 ) // Continue
		{
			FIOController.Instance.FadeOut();
			OnUpdate					= new OnWhateverDelegate( OnUpdateContinue );
		}
		else if ( index == 1 ) // New Game
		{
			// Starting over discards any continue file; an empty name skips the delete.
			if ( TitleController.Instance.ContinueFileName != string.Empty )
				File.Delete( AppHelper.GetDocumentsPath() + TitleController.Instance.ContinueFileName );
			
			Players.Instance.Clear();
			AccessoryCon.Instance.Clear();
			
			// New Game and Tutorial differ only in the first stage name and TutorialStep (1 here,
			// 0 for the tutorial); both load the CutScene scene after the fade.
			ImmortalCon.NextStageName	= "TrainingCutScene";
			ImmortalCon.NextFlag		= 0;
			ImmortalCon.IsEdwardDevil	= false;
			ImmortalCon.IsContinued		= false;
			ImmortalCon.TutorialStep	= 1;
			
			FIOController.Instance.FadeOut();
			OnUpdate					= new OnWhateverDelegate( OnUpdateNewGame );
		}
		else if ( index == 2 ) // Tutorial
		{
			if ( TitleController.Instance.ContinueFileName != string.Empty )
				File.Delete( AppHelper.GetDocumentsPath() + TitleController.Instance.ContinueFileName );
			
			Players.Instance.Clear();
			AccessoryCon.Instance.Clear();
			
			ImmortalCon.NextStageName	= "DreamCut1";
			ImmortalCon.NextFlag		= 0;
			ImmortalCon.IsEdwardDevil	= false;
			ImmortalCon.IsContinued		= false;
			ImmortalCon.TutorialStep	= 0;
			
			FIOController.Instance.FadeOut();
			OnUpdate					= new OnWhateverDelegate( OnUpdateNewGame );
		}
		else if ( index == 3 ) // Load
		{
			TitleController.Instance.EnableAll( false );
			// Title buttons stay disabled while the save-file panel is shown.
			SaveFileIOController.Instance.Show( false );
		}
		else if ( index == 4 ) // Store
		{
			StoreUIController.Instance.Show( true );
		}
	}
#endregion タイトルコントローラコールバック
#region ロードコールバック
	void OnLoading()
	{
		// Invoked through SaveFileIOController's loading callback; deletes the continue file when
		// a name is set.
		if ( TitleController.Instance.ContinueFileName != string.Empty )
			File.Delete( AppHelper.GetDocumentsPath() + TitleController.Instance.ContinueFileName );
	}
#endregion ロードコールバック
#region 匿名
	
	void OnUpdateNewGame()
	{
		if ( FIOController.Instance.IsFadeOutCompleted() == true )
		{
			OnUpdate = null;
			Application.LoadLevel( "CutScene" );
		}
	}
	
	void OnUpdateContinue()
	{
		if ( FIOController.Instance.IsFadeOutCompleted() == true )
		{
			// Cleared first, so a continue file that fails a check below is read once and the title
			// fades back in.
			OnUpdate = null;
			int saveFlag;
			// Three fixed continue files are loaded through SaveLoadHelper, and each maps to its
			// own scene.
			if ( TitleController.Instance.ContinueFileName == "ContinueDeploy.dat" )
			{
				SaveLoadHelper.Load( TitleController.Instance.ContinueFileName, true, out saveFlag );
				
				Application.LoadLevel( "Deploy" );
			}
			else if ( TitleController.Instance.ContinueFileName == "ContinueCutScene.dat" )
			{
				SaveLoadHelper.Load( TitleController.Instance.ContinueFileName, true, out saveFlag );
				
				Application.LoadLevel( "CutScene" );
			}
			else if ( TitleController.Instance.ContinueFileName == "ContinueEndingScene.dat" )
			{
				SaveLoadHelper.Load( TitleController.Instance.ContinueFileName, true, out saveFlag );
				
				Application.LoadLevel( "EndingScene" );
			}
			else
			{
				// Any other name is treated as a quick save: its first line must be
				// "[QuickSaveOpener]" and its second names the stage.
				StreamReader reader = new StreamReader( AppHelper.GetDocumentsPath() + TitleController.Instance.ContinueFileName );
				if ( reader == null )
				{
					Debug.Log( "Failed: reader = new StreamReader(" + ( AppHelper.GetDocumentsPath() + TitleController.Instance.ContinueFileName ) + ")" );
					return;
				}
				
				string opener;
				if ( !AppHelper.DoesHaveMoreData( reader, "Battle::checker" ) )
				{
					reader.Close();
					FIOController.Instance.FadeIn();
					return;
				}
				
				opener = reader.ReadLine();
				if ( opener != "[QuickSaveOpener]" )
				{
					Debug.Log( "Wrong quick save file: opener" );
					reader.Close();
					FIOController.Instance.FadeIn();
					return;
				}
				
				if ( !AppHelper.DoesHaveMoreData( reader, "Battle::stageFileName" ) )
				{
					reader.Close();
					FIOController.Instance.FadeIn();
					return;
				}
				ImmortalCon.NextStageName = reader.ReadLine();
				
				reader.Close();
				
				ImmortalCon.IsContinued = true;
				// Only the stage name is taken from the file; IsContinued and NextFlag are set for
				// the Game scene to read.
				ImmortalCon.NextFlag = 3;
				
				Application.LoadLevel( "Game" );
			}
		}
	}
	#endregion 匿名
	
#endregion メソッド
}
