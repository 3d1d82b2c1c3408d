/*
 * Drives the entry screen's main menu buttons and the scene changes they lead to. Each button
 * reports to OnSelected, which finds the button's position in _buttons. It then either opens a
 * panel at once or records the choice in _selectedMenuIndex and starts a fade-out. Update waits
 * for that fade to finish before loading the next scene, so scene loads happen only after the
 * fade. Show also saves and restores the tutorial arrows, and EnableAllButtons lets the advice
 * panel lock the menu.
 */
using UnityEngine;

public class EntryMainButtonsController : SlidingController
{
    //##########################################################################
    private static EntryMainButtonsController _instance = null;

    [SerializeField]
    private GUITextureButtonController[] _buttons = null;
    [SerializeField]
    private AudioClip _buttonSound = null;

    /// <summary>
    /// Invoked just before the battle scene loads, once EntryBoxes.SetPlatoonCon has succeeded.
    /// </summary>
    private OnWhateverDelegate OnStartBattle = null;

    private int _selectedMenuIndex = -1;
    /// <summary>
    /// Remember which tutorial arrows were visible when the menu was hidden, so that Show(true)
    /// brings back those arrows and no others.
    /// </summary>
    private bool _bShowShortArrow = false;
    private bool _bShowLargeArrow = false;

    //##########################################################################
    public EntryMainButtonsController()
    {
    }

    //##########################################################################
    public static EntryMainButtonsController Instance
    {
        get {
            return _instance;
        }
    }

    public OnWhateverDelegate OnStartBattleCallback
    {
        set {
            OnStartBattle = value;
        }
    }

    //##########################################################################
    void Awake()
    {
        foreach (GUITextureButtonController button in _buttons) {
            button.OnSelectedCallback = OnSelected;
        }

        _instance = this;
    }

	//##########################################################################
	protected new void Update()
    {
        // Calls the sliding base so the panel still animates; the new modifier hides the base
        // Update rather than overriding it.
        base.Update();

        if (_selectedMenuIndex == -1 || !FIOController.Instance.IsFadeOutCompleted()) {
            return;
        }

        // OnSelected only ever stores 0 or 3; buttons 1 and 2 act at once, so their cases do
        // nothing.
        switch (_selectedMenuIndex) {
        case 0:
            Application.LoadLevel("Starter");
            break;
        case 1:
            break;
        case 2:
            break;
        case 3:
            if (!EntryController.Instance.EntryBoxes.SetPlatoonCon()) {
                AppHelper.Quit();
                return;
            }

            if (OnStartBattle != null) {
                OnStartBattle();
            }

            if (Application.loadedLevelName == "TutorialDeploy") {
                // Sets the same step value that OnSelected checks to show dialog 6 in
                // TutorialDeploy.
                ImmortalCon.TutorialStep = 1;
                Application.LoadLevel("TutorialGame");
            } else {
                Application.LoadLevel("Game");
            }
            break;
        }

        // Reset so each load is requested once; otherwise Update would call LoadLevel every frame
        // until the scene changes.
        _selectedMenuIndex = -1;
    }

    //##########################################################################
    void OnSelected(object sender)
    {
        // Compares the sender by reference; a sender not in _buttons leaves index equal to the
        // array length and is ignored.
        int index = 0;
        for (; index < _buttons.Length; ++index) {
            if (_buttons[index] == sender) {
                break;
            }
        }

        if (index < _buttons.Length) {
            if (index == 0) {
                _selectedMenuIndex = index;
                FIOController.Instance.FadeOut();
            } else if (index == 1) {
                SaveFileIOController.Instance.Show(true);
            } else if (index == 2) {
                SaveFileIOController.Instance.Show(false);
            } else if (index == 3) {
                if (Application.loadedLevelName == "TutorialDeploy") {
                    // In TutorialDeploy, step 1 shows dialog 6, fewer than three registered boxes
                    // shows dialog 7, and only otherwise does the battle start.
                    if (ImmortalCon.TutorialStep == 1) {
                        TDSManager.Instance.ShowDialog(6);
                    } else if (EntryController.Instance.EntryBoxes.GetRegistrationCount() < 3) {
                        TDSManager.Instance.ShowDialog(7);
                    } else {
                        _selectedMenuIndex = index;
                        FIOController.Instance.FadeOut();
                    }
                } else {
                    // Outside the tutorial at least one box must be filled; this return, like the
                    // other early returns below, skips the button sound, so a refused press is
                    // silent.
                    if (EntryController.Instance.EntryBoxes.GetRegistrationCount() == 0) {
                        return;
                    }
                    int stageNumber = AppHelper.GetStageNumber(ImmortalCon.NextStageName);
                    // Stages past 6 need the stored PlayerPrefs flag set; otherwise the menu and
                    // party are hidden and the store message box takes over, with
                    // OnOpenScenarioMessageBox handling its answer.
                    if (stageNumber > 6 && PlayerPrefs.GetInt("com.sardonyx.open_scenario_en", 0) == 0) {
                        this.Show(false);
                        EntryController.Instance.Show(false);
                        StoreMsgBoxController.Instance.OnButtonCallback = OnOpenScenarioMessageBox;
                        StoreMsgBoxController.Instance.ShowImmediately(StoreUIController.Instance.OpenScenarioMent, true);
                        return;
                    } else {
                        _selectedMenuIndex = index;
                        FIOController.Instance.FadeOut();
                    }
                }
            } else if (index == 4) {
                this.Show(false);
                EntryController.Instance.Show(false);
                AdjustLevelsController.Instance.Show(true);
            }

            SoundCon.Instance.PlaySound(_buttonSound);
        }
    }

    //##########################################################################
    void OnOpenScenarioMessageBox(int index)
    {
        // Button 0 of the message box opens the store and leaves the menu hidden; button 1 brings
        // the menu and party back.
        if (index == 0) {
            StoreUIController.Instance.Show(true);
        } else if (index == 1) {
            this.Show(true);
            EntryController.Instance.Show(true);
        }
    }

    //##########################################################################
    new public void Show(bool bShow)
    {
        base.Show(bShow);
        
        if (Application.loadedLevelName == "TutorialDeploy") {
            if (bShow) {
                if (_bShowShortArrow) {
                    ShortArrowController.Instance.Show();
                }
                if (_bShowLargeArrow) {
                    LongArrowController.Instance.Show();
                }
            } else {
                // Read before the arrows are hidden, so the saved state is what was on screen.
                _bShowShortArrow = ShortArrowController.Instance.IsPresent;
                _bShowLargeArrow = LongArrowController.Instance.IsPresent;
                ShortArrowController.Instance.Hide();
                LongArrowController.Instance.Hide();
            }
        }
    }

    //##########################################################################
    public void EnableImmediately(bool bEnabled)
    {
        this.gameObject.SetActive(bEnabled);
    }

    //##########################################################################
    public void EnableAllButtons(bool bEnabled)
    {
        foreach (GUITextureButtonController button in _buttons) {
            button.IsDisabled = !bEnabled;
        }
    }
}
