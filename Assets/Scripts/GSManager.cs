using System.IO;
using UnityEngine;

/// <summary>
/// Drives one battle scene. Awake builds the UI prefabs, and Start checks the containers and fades
/// out. After that, Update runs whichever phase OnUpdate holds: first waiting one frame, then
/// loading the stage, then running the battle until a scene change.
/// </summary>
public class GSManager : ManagerBase
{
    void Awake()
    {
        // Each name goes to AppHelper.CreateUIPrefab in this order. The first failure quits the
        // application and skips the remaining names.
        string[] names = { "Loading",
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
            "SkillList" };

        foreach (string each in names)
        {
            if (!AppHelper.CreateUIPrefab(each))
            {
                AppHelper.Quit();
                return;
            }
        }
    }

    void Start()
    {
        //全コンテナチェック
        if (!AppHelper.CheckAllContainers())
        {
            AppHelper.Quit();
            return;
        }

        // The map object is made active here, so it is already active when OnUpdateLoadBattle
        // calls LoadMap on it in a later frame.
        FIOController.Instance.FadeOutImmediately();
        MapController.Instance.gameObject.SetActive(true);

        //１フレーム待ってからロード開始
        OnUpdate = OnUpdateWaitOneFrame;
    }

    void Update()
    {
        if (OnUpdate != null)
        {
            // OnUpdate holds the current phase. It becomes null after a failed load or a finished
            // battle, and from then on only touch input and the Android quit check keep running.
            OnUpdate();
        }
        TouchController.Instance.OnUpdate();
        CheckAndroidQuit();
    }

    //ゲーム終了
    void OnApplicationQuit()
    {
        // A battle still running at quit is saved with SaveContinue before Cleanup releases it.
        if (_battle != null)
        {
            _battle.SaveContinue();
            Cleanup();
        }
        MapController.Instance.Destroy();
        MapSideController.Instance.Destroy();
    }
    protected void OnApplicationPause(bool bPasued)
    {
        // Pausing saves a running battle. Resuming deletes ContinueGame.dat from the documents
        // path if that file exists.
        if (bPasued)
        {
            if (_battle != null) _battle.SaveContinue();
        }
        else
        {
            if (File.Exists(AppHelper.GetDocumentsPath() + "ContinueGame.dat"))
            {
                File.Delete(AppHelper.GetDocumentsPath() + "ContinueGame.dat");
            }
        }
    }

    //戦闘終了時の後処理
    void Cleanup()
    {
        // Clears characters and sounds, then destroys the battle and sets _battle to null, so the
        // quit and pause handlers skip saving after this point. It is also handed to
        // SaveFileIOController as its loading callback.
        CharCon.Instance.Clear();
        SoundCon.Instance.RemoveAll();

        _battle.OnDestroy();
        _battle = null;
    }


    /// <summary>
    /// Defers loading by one Update call. The next call runs OnUpdateLoadBattle.
    /// </summary>
    void OnUpdateWaitOneFrame()
    {
        OnUpdate = OnUpdateLoadBattle;
    }
    void OnUpdateLoadBattle()
    {
        // The stage text is read in a fixed order: map path, BGM name, opening cut scene name
        // (read and ignored), next cut scene name, three stage names, and then Battle.Load reads
        // the rest. Each failed read quits, clears OnUpdate and closes the reader.
        StringReader stringReader = AppHelper.StringReaderFromTextAsset("Games/" + ImmortalCon.NextStageName);
        if (stringReader == null) { AppHelper.Quit(); OnUpdate = null; return; }

        //マップ読み込み
        if (!AppHelper.DoesHaveMoreData(stringReader, "GSManager::mapPath")) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
        if (!MapController.Instance.LoadMap(stringReader.ReadLine())) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }

        //BGMファイル名取得
        if (!AppHelper.DoesHaveMoreData(stringReader, "GSManager::bgmName")) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
        string bgmFileName = stringReader.ReadLine();

        //デモのファイル名は無視
        if (!AppHelper.DoesHaveMoreData(stringReader, "GSManager::openingCutSceneName")) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
        stringReader.ReadLine();

        if (!AppHelper.DoesHaveMoreData(stringReader, "GSManager::_nextCutSceneName")) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
        _nextCutSceneName = stringReader.ReadLine();

        //次のステージ名取得
        string[] stageName = new string[3];
        if (stageName == null) { AppHelper.Quit("Failed: stageName = new string[" + 3 + "]"); OnUpdate = null; stringReader.Close(); return; }
        for (int i = 0; i < 3; i++)
        {
            if (!AppHelper.DoesHaveMoreData(stringReader, "GSManager::stageName[" + i + "]")) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
            stageName[i] = stringReader.ReadLine();
        }

        _battle = new Battle();
        if (_battle == null) { AppHelper.Quit("Failed: _battle = new Battle()"); OnUpdate = null; stringReader.Close(); return; }
        if (!_battle.Load(stringReader, ImmortalCon.NextStageName)) { AppHelper.Quit(); OnUpdate = null; stringReader.Close(); return; }
        stringReader.Close();

        // An empty BGM line loads no music. Otherwise the clip must load from BGMs/ or the game
        // quits, and it plays only when GameSettings.IsPlayingBGM is set.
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

        // When obstacle transparency is on, TRANSPARENCY is used. Otherwise a TRANSPARENCY shader
        // setting selects ALPHA, and any other value selects IGNORE_DEPTH.
        if (GameSettings.DoesObstacleHaveTransparency)
        {
            MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.TRANSPARENCY);
        }
        else
        {
            if (GameSettings.ObstacleShader == (int)GameSettings.eObstacleShader.TRANSPARENCY)
            {
                MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.ALPHA);
            }
            else
            {
                MapController.Instance.ChangeObstacleMaterialsAll((int)eObstacleMaterial.IGNORE_DEPTH);
            }
        }

        SaveFileIOController.Instance.StageName = stageName;
        SaveFileIOController.Instance.OnLoadingCallback = Cleanup;

        OnUpdate = OnUpdateBattle;
    }

    void OnUpdateBattle()
    {
        // A true result means the battle has finished. DidVictory is read before Cleanup discards
        // _battle.
        if (_battle.OnUpdate())
        {
            bool wasVictory = _battle.DidVictory;

            Cleanup();

            // NextFlag 3 reloads Game and 777 loads Starter, both regardless of the result.
            // Otherwise a victory loads CutScene with the next cut scene name from the stage file,
            // and a loss loads Deploy.
            if (ImmortalCon.NextFlag == 3) { Application.LoadLevel("Game"); }
            else if (ImmortalCon.NextFlag == 777) { Application.LoadLevel("Starter"); }
            else if (wasVictory) { ImmortalCon.NextStageName = _nextCutSceneName; Application.LoadLevel("CutScene"); }
            else { Application.LoadLevel("Deploy"); }

            // Clearing OnUpdate stops further calls to the released battle.
            OnUpdate = null;
        }
    }

    /// <summary>
    /// Created in OnUpdateLoadBattle. It is null before loading and after Cleanup.
    /// </summary>
    Battle _battle;
    string _nextCutSceneName;
}
