/*
 * Acts as a persistent bootstrap object. Awake picks a resolution tier from the screen height,
 * loads settings, applies the frame rate and sleep timeout, publishes itself as Instance, and
 * copies the tier's fonts out of a FontCon. Start requires Android, resolves the expansion and
 * main OBB paths, and starts a download when the main OBB is missing. Update then runs whichever
 * step OnUpdate holds: wait for the main OBB path, create the Shop UI prefabs, check containers
 * and load the Starter scene. Each step replaces OnUpdate with the next one, and the last clears
 * it.
 */
using UnityEngine;
using System.Collections;

public class ControlTower : MonoBehaviour
{
	public enum ScrRes
	{
		k480p = 0, k640p = 1, k1080p = 2,
	}

	/// <summary>
	/// Index into Fonts and NumFonts.
	/// </summary>
	public enum FontSize
	{
		kFontS = 1, kFontSS = 2,
	}
	
	/// <summary>
	/// Both tables are indexed by (int)ScrRes, so their order must match the enum.
	/// </summary>
	public readonly static string[] SCR_RES_NAMES = { "480p", "640p", "1080p" };
	private readonly static float[] MIN_MOVE_CHECK = { 4.0f, 6.0f, 9.0f };
	
	static ControlTower _instance;
	public static ControlTower Instance { get { return _instance; } }
	
	[SerializeField] private string _androidQuitMessage;
	ScrRes _scrResolution;
	Font[] _fonts, _numFonts;

	public string AndroidQuitMessage	{ get { return _androidQuitMessage; } }
	public ScrRes ScrResolution			{ get { return _scrResolution; } }
	public string ResolutionName		{ get { return SCR_RES_NAMES[(int)_scrResolution]; } }
	public Font[] Fonts					{ get { return _fonts; } }
	public Font[] NumFonts				{ get { return _numFonts; } }
	
	void Awake()
	{
		// Kept across scene loads so Instance stays valid. Tier example: a 720-pixel-high screen
		// is k640p, 1080 is k1080p and 600 is k480p.
		DontDestroyOnLoad(gameObject);

		// 해상도 판정
		if (Screen.height >= 1000)
			_scrResolution = ScrRes.k1080p;
		else if (Screen.height >= 640)
			_scrResolution = ScrRes.k640p;
		else
			_scrResolution = ScrRes.k480p;
		Debug.Log("Detected resolution: " + _scrResolution);

		// Settings must be loaded before the next lines apply GameSettings.FPS.
		GameSettings.Load();
		
		TouchController.EnableMultiTouch(true);
        
        // FPS를 개임 셋팅에 맞게 설정
        Application.targetFrameRate	= GameSettings.FPS;
        
        Screen.sleepTimeout			= SleepTimeout.NeverSleep;
		// Instance has to be set before the FontCon calls below, since FontCon reads
		// ControlTower.Instance.ScrResolution.
		_instance					= this;
        
        //==== 폰트 구하기 ====
        _fonts = new Font[4];
        _numFonts = new Font[3];
        if (_fonts == null || _numFonts == null)
        {
        	AppHelper.Quit("Failed: _fonts = new Font[4] or _numFonts = new Font[3]");
        	return;
        }

		FontCon fontCon = GetComponent<FontCon>();
        if (fontCon == null)
        {
        	AppHelper.Quit("Failed: fontCon = GetComponent<FontCon>()");
        	return;
        }
        
        for (int i = 0; i < _fonts.Length; i++)
        	_fonts[i] = fontCon.GetFont(i);
        for (int i = 0; i < _numFonts.Length; i++)
        	_numFonts[i] = fontCon.GetNumFont(i);
        // The FontCon is removed once its fonts for this tier are copied.
        DestroyImmediate(fontCon);
	}
	
	void Start()
	{
		if(!GooglePlayDownloader.RunningOnAndroid())
		{
			AppHelper.Quit("Use GooglePlayDownloader only on Android device!");
			return;
		}

		ImmortalCon.ExpansionPath = GooglePlayDownloader.GetExpansionFilePath();
		// Without external storage the app quits here and no update step is installed.
		if (ImmortalCon.ExpansionPath == null)
		{
			AppHelper.Quit("External storage is not available!");
			return;
		}

		ImmortalCon.MainPath = GooglePlayDownloader.GetMainOBBPath(ImmortalCon.ExpansionPath);
		// When the main OBB is absent, FetchOBB starts fetching it and OnUpdateWaitMainOBBPath
		// polls each frame until the path appears.
		if (ImmortalCon.MainPath == null)
		{
			GooglePlayDownloader.FetchOBB();
		}

        OnUpdate = OnUpdateWaitMainOBBPath;
	}
    
    void Update()
    {
        if (OnUpdate != null)
            OnUpdate();
    }
    
    //==== 조건별 업데이트 함수 ====
    OnWhateverDelegate OnUpdate;
    //무엇을 기다리고 있는 업데이트 함수들

    void OnUpdateWaitMainOBBPath()
    {
		// Polled every frame; the flow moves to shop creation only once the path is non-null.
		ImmortalCon.MainPath = GooglePlayDownloader.GetMainOBBPath(ImmortalCon.ExpansionPath);
		
		if (ImmortalCon.MainPath != null)
			OnUpdate = OnUpdateLoadShop;
    }

    void OnUpdateLoadOBB()
    {
		WWW www = WWW.LoadFromCacheOrDownload("file://" + ImmortalCon.MainPath, 0);
		StartCoroutine(WaitLoadOBB(www));
        OnUpdate = OnUpdateLoadShop;
    }
    
    IEnumerator WaitLoadOBB(WWW www)
    {
   		yield return www;
    }
    
    //상점 만든다.
    void OnUpdateLoadShop()
    {
    	// Both UI prefabs must be created, and a failure on either quits.
    	if (!AppHelper.CreateUIPrefab("Shop"))
    	{
    		AppHelper.Quit();
			return;
    	}
    	if (!AppHelper.CreateUIPrefab("ShopMessageBox"))
    	{
    		AppHelper.Quit();
			return;
    	}
    	
		OnUpdate = OnUpdateLoadLevel;
    }

	//레벨을 로딩한다.
    void OnUpdateLoadLevel()
    {
		if (!AppHelper.CheckAllContainers())
		{
			AppHelper.Quit();
			// Cleared so the failed check is not retried every frame.
			OnUpdate = null;
			return;
		}

		Application.LoadLevel("Starter");
        // Clearing OnUpdate makes the scene load happen only once.
        OnUpdate = null;
    }
	
	void OnDestroy()
	{
		// Unbinds the Google in-app billing service when this persistent object goes away.
		GoogleIAB.unbindService();
	}
	
	public float GetMinMoveCheck()
	{
		// Returns the movement threshold for the current tier, for example 6.0 on k640p.
		return MIN_MOVE_CHECK[(int)_scrResolution];
	}
}
