/*
 * Runs the save/load screen, made of four slot objects built from a prefab, a close button and a
 * quick-load button. Show and the button handlers fade the screen out and set OnUpdateInternal,
 * which Update calls each frame. Each such step waits until FIOController reports the fade-out
 * complete, then acts and either clears itself or hands over to another step. Slot choices go
 * through ConfirmBoxController, whose answer index decides whether the slot saves or loads. The
 * name of the loaded scene decides which other panels are hidden and restored around the screen.
 */
using UnityEngine;
using System.IO;

public class SaveFileIOController : MonoBehaviour
{
    static SaveFileIOController _instance;
    [SerializeField] GUITexture _title;
    [SerializeField] Texture[] _titleTextures;
    [SerializeField] GUITextureButtonController _close;
    [SerializeField] GUITextureButtonController _quickLoad;
    [SerializeField] GameObject _slotPrefab;
    [SerializeField] string _saveMent;
    [SerializeField] string _loadMent;
    [SerializeField] string _tutorialMent;
    [SerializeField] AudioClip _selectedSound;
    SaveFileIOSlotController[] _slots;
    bool _bSaveMode;
    string[] _stageName;
    int _selectedSlot;
    /// <summary>
    /// Per-frame step run by Update; it is null while the screen is idle.
    /// </summary>
    OnWhateverDelegate OnUpdateInternal;
    OnWhateverDelegate OnLoading;
    /// <summary>
    /// Gathered in Awake while everything is active, so it holds the root transform as well as
    /// every descendant.
    /// </summary>
    Transform[] _children;
    
    public SaveFileIOController(){}
    public static SaveFileIOController Instance{get{return _instance;}}
    public string[] StageName{get{return _stageName;} set{_stageName = value;}}
    public OnWhateverDelegate OnLoadingCallback{set{OnLoading = value;}}
    
    void Awake()
    {
        _slots = new SaveFileIOSlotController[4];
        if(_slots == null){
            AppHelper.Quit("Failed: _slots = new SaveFileIOSlotController[4]");
            return;
        }
        for(int i=0; i<_slots.Length; i++){
            // Each prefab instance is parented under this object and given its index before the
            // select callback is wired.
            GameObject go = Instantiate(_slotPrefab) as GameObject;
            if(go == null){
                AppHelper.Quit("Failed: go = Instantiate("+_slotPrefab.name+") as GameObject");
                return;
            }
            go.transform.parent = transform;
            _slots[i] = go.GetComponent<SaveFileIOSlotController>();
            if(_slots[i] == null){
                AppHelper.Quit("Failed: _slots["+i+"] = go.GetComponent<SlotController>()");
                return;
            }
            _slots[i].Initialize(i);
            _slots[i].OnSelectedCallback = OnSelectedSlot;
        }
        _close.OnSelectedCallback = OnSelectedClose;
        _quickLoad.OnSelectedCallback = OnSelectedQuickLoad;
        _children = GetComponentsInChildren<Transform>();
        // The screen starts hidden. Instance is set after this line, so it is null until Awake has
        // run.
        gameObject.SetActive(false);
        _instance = this;
    }
    
    void Update()
    {        
        if(OnUpdateInternal != null)
            OnUpdateInternal();
    }
    
    void OnSelectedSlot(object sender)
    {
        int i;
        // Finds the index of the slot that raised the event; an unknown sender matches no slot and
        // does nothing.
        for(i=0; i<_slots.Length; i++){
            if(_slots[i] == sender)
                break;
        }
        if(i < _slots.Length){
            if(_bSaveMode){
                // Tutorial scenes refuse saving: the message box shows, and its answer only
                // re-enables the buttons.
                if(Application.loadedLevelName == "TutorialDeploy" ||
                   Application.loadedLevelName == "TutorialGame"){
                    ConfirmBoxController.Instance.Show(_tutorialMent, false);
                    // Buttons stay disabled while the confirm box is open and come back in the
                    // answer handler.
                    EnableAllButtons(false);
                    ConfirmBoxController.Instance.OnButtonCallback = OnProtectSaveConfirmButton;
                }
                else {
                    ConfirmBoxController.Instance.Show(_saveMent, true);
                    EnableAllButtons(false);
                    _selectedSlot = i;
                    ConfirmBoxController.Instance.OnButtonCallback = OnSaveConfirmButton;
                }
            }
            else {
                ConfirmBoxController.Instance.Show(_loadMent, true);
                EnableAllButtons(false);
                _selectedSlot = i;
                ConfirmBoxController.Instance.OnButtonCallback = OnLoadConfirmButton;
            }
        }
    }
    
    void EnableAllButtons(bool bEnabled)
    {
        _close.IsDisabled = !bEnabled;
        foreach(SaveFileIOSlotController slot in _slots)
            slot.EnableSlot(bEnabled, _bSaveMode);
    }
    
    void OnSelectedClose(object sender)
    {
        SoundCon.Instance.PlaySound(_selectedSound);
        // Close and quick load only start the fade-out here; the real work waits in the step set
        // next.
        FIOController.Instance.FadeOut();
        OnUpdateInternal = OnUpdateBack;
    }
    
    void OnSelectedQuickLoad(object sender)
    {
        SoundCon.Instance.PlaySound(_selectedSound);
        FIOController.Instance.FadeOut();
        OnUpdateInternal = OnUpdateQuickLoad;
    }
    
    void OnSaveConfirmButton(int index)
    {
        // Answer 0 saves; any other answer, or a failed save, just re-enables the buttons.
        if(index == 0){
            if(_slots[_selectedSlot].Save(_selectedSlot)){
                SoundCon.Instance.PlaySound(_selectedSound);
                // Set with the slot index, as in Show, updates the slot after a successful save.
                _slots[_selectedSlot].Set(_selectedSlot);
            }
        }
        EnableAllButtons(true);
    }
    
    void OnLoadConfirmButton(int index)
    {
        if(index == 0){
            if(_slots[_selectedSlot].Load(_selectedSlot)){
                SoundCon.Instance.PlaySound(_selectedSound);
                FIOController.Instance.FadeOut();
                OnUpdateInternal = OnUpdateLoading;
            }
        }
        // A new delegate for the same method on this object compares equal. So buttons stay
        // disabled only after a successful load has started the fade-out, and on cancel or failure
        // they are re-enabled.
        if(OnUpdateInternal != new OnWhateverDelegate(OnUpdateLoading)){
            EnableAllButtons(true);
        }
    }
    
    void OnProtectSaveConfirmButton(int index)
    {
        EnableAllButtons(true);
    }
    
    void ShowChildren(bool bShow)
    {
        foreach(Transform child in _children){
            // The root is skipped so that the object itself, and with it Update, stays active.
            if(child != transform)
                child.gameObject.SetActive(bShow);
        }
    }
    
    public void Show(bool bSaveMode)
    {
        // In deploy scenes the entry panels are hidden first; OnUpdateShow then waits for
        // EntryController.IsPresent to turn false.
        if(Application.loadedLevelName == "Deploy" ||
           Application.loadedLevelName == "TutorialDeploy"){
            EntryMainButtonsController.Instance.Show(false);
            EntryController.Instance.Show(false);
        }
        FIOController.Instance.FadeOut();
        _bSaveMode = bSaveMode;
        // Each slot refreshes its display before the screen appears.
        for(int i=0; i<_slots.Length; i++){
            _slots[i].Set(i);
        }
        _title.texture = _titleTextures[bSaveMode ? 0 : 1];
        EnableAllButtons(true);
        gameObject.SetActive(true);
        // Children stay hidden until the fade-out finishes in OnUpdateShow.
        ShowChildren(false);
        OnUpdateInternal = OnUpdateShow;
    }
    
    void OnUpdateShow()
    {
        if(FIOController.Instance.IsFadeOutCompleted()){
            // Reads as: a deploy scene with the entry panel gone, a game scene with the victory
            // panel gone, or the Starter scene.
            if((Application.loadedLevelName == "Deploy" ||
               Application.loadedLevelName == "TutorialDeploy") && !EntryController.Instance.IsPresent ||
               ((Application.loadedLevelName == "Game" ||
               Application.loadedLevelName == "TutorialGame") && !VictoryController.Instance.IsPresent ||
               Application.loadedLevelName == "Starter")){
                if(Application.loadedLevelName == "Starter"){
                    // In the Starter scene the title items are hidden here and restored later by
                    // OnUpdateBack.
                    TitleController.Instance.HideAll(true);
                }
                ShowChildren(true);
                // ShowChildren(true) reactivated the quick-load button, so its visibility is
                // decided anew each time. It is hidden when saving, and when loading without a
                // quick save file.
                if(_bSaveMode)
                    _quickLoad.gameObject.SetActive(false);
                else{
                    // The quick save file is looked up in the documents path under QuickSave.dat,
                    // the same file OnUpdateQuickLoad reads.
                    if(!File.Exists(AppHelper.GetDocumentsPath()+"QuickSave.dat"))
                        _quickLoad.gameObject.SetActive(false);
                }
                FIOController.Instance.FadeIn();
                OnUpdateInternal = null;
            }
        }
    }
    
    void OnUpdateBack()
    {
        if(FIOController.Instance.IsFadeOutCompleted()){
            // Restores whichever panel the current scene had before Show, then fades back in.
            gameObject.SetActive(false);
            if(Application.loadedLevelName == "Deploy" ||
               Application.loadedLevelName == "TutorialDeploy"){
                EntryMainButtonsController.Instance.Show(true);
                EntryController.Instance.Show(true);
            }
            else if(Application.loadedLevelName == "Game" ||
                    Application.loadedLevelName == "TutorialGame"){
                VictoryController.Instance.Show();
            }
            else if(Application.loadedLevelName == "Starter"){
                TitleController.Instance.HideAll(false);
                TitleController.Instance.EnableAll(true);
            }
            FIOController.Instance.FadeIn();
            OnUpdateInternal = null;
        }
    }

    void OnUpdateQuickLoad()
    {
        if(FIOController.Instance.IsFadeOutCompleted()){
            // A file that fails a check below goes back as the back button does.
            OnUpdateInternal = OnUpdateBack;
            // The file's first line must be the opener, and its second line is the stage name.
            StreamReader reader = new StreamReader(AppHelper.GetDocumentsPath()+"QuickSave.dat");
            if(reader == null){
                Debug.Log("Failed: reader = new StreamReader("+AppHelper.GetDocumentsPath()+"QuickSave.dat)");
                return;
            }

            // 체커
            if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::checker")){
                reader.Close();
                return;
            }
    
            // 오프너
            string opener = reader.ReadLine();
            // Files without the expected opener are rejected.
            if(opener != "[QuickSaveOpener]"){
                Debug.Log("Wrong quick save file: opener");
                reader.Close();
                return;
            }

            // 맵 경로
            if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::stageFileName")){
                reader.Close();
                return;
            }
            // The stage name and NextFlag 3 are set in ImmortalCon before the Game scene is
            // loaded.
            ImmortalCon.NextStageName = reader.ReadLine();

            reader.Close();
            ImmortalCon.NextFlag = 3;
            if(OnLoading != null)
                OnLoading();

            Application.LoadLevel("Game");
            // Cleared after LoadLevel so this step does not run again on a later frame.
            OnUpdateInternal = null;
        }
    }
    
    void OnUpdateLoading()
    {
        if(FIOController.Instance.IsFadeOutCompleted()){
            // Cleared first so this step runs once; every failure below quits the application.
            OnUpdateInternal = null;
            if(OnLoading != null)
                OnLoading();
            // Slot flag 0 goes to the Deploy scene; any other value reads the stage file and goes
            // to a cut scene.
            if(_slots[_selectedSlot].SaveFlag == 0)
                Application.LoadLevel("Deploy");
            else {
                // The stage text asset is looked up by the current ImmortalCon.NextStageName. Its
                // first three lines are skipped, and the fourth replaces that name before the
                // CutScene scene loads.
                StringReader reader = AppHelper.StringReaderFromTextAsset("Games/"+ImmortalCon.NextStageName);
                if(reader == null){
                    AppHelper.Quit();
                    return;
                }
                
                // 맵 경로
                if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::mapPath")){
                    AppHelper.Quit();
                    OnUpdateInternal = null;
                    reader.Close();
                    return;
                }
                reader.ReadLine();

                // bgm 이름
                if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::bgmName")){
                    AppHelper.Quit();
                    OnUpdateInternal = null;
                    reader.Close();
                    return;
                }
                reader.ReadLine();

                // 오프닝 컷신 이름
                if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::openingCutSceneName")){
                    AppHelper.Quit();
                    OnUpdateInternal = null;
                    reader.Close();
                    return;
                }
                reader.ReadLine();

                // 다음 컷신 이름
                if(!AppHelper.DoesHaveMoreData(reader, "SaveLoadController::nextCutSceneName")){
                    AppHelper.Quit();
                    OnUpdateInternal = null;
                    reader.Close();
                    return;
                }
                ImmortalCon.NextStageName = reader.ReadLine();

                Application.LoadLevel("CutScene");
            }
        }
    }
}
