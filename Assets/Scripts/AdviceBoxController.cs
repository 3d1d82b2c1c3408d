/*
 * Shows a modal advice panel in the tutorial scenes and holds back input until it is tapped away.
 * Show makes the panel visible, sets its text and disables the scene's main controls. While the
 * panel is visible, Update claims every unused touch so the controls underneath never see it, and
 * a touch that ends hides the panel and re-enables the same controls. The static instance is set
 * in Awake, before Start hides the object, so other scripts such as EntryBoxController can still
 * read IsPresent while the panel is hidden.
 */
using UnityEngine;

public class AdviceBoxController : MonoBehaviour
{
    //##########################################################################
    private static AdviceBoxController _instance = null;

    [SerializeField]
    private GUITexture _back = null;
    [SerializeField]
    private WordWrapController _text = null;

    //##########################################################################
    public AdviceBoxController()
    {
    }

    //##########################################################################
    public static AdviceBoxController Instance
    {
        get {
            return _instance;
        }
    }

    public bool IsPresent
    {
        get {
            return this.gameObject.activeSelf;
        }
    }

    //##########################################################################
    void Awake()
    {
        _instance = this;
    }

    //##########################################################################
    void Start()
    {
        _text.GUIText.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
        // Hidden at startup, so Update only runs once Show has made the object active.
        this.gameObject.SetActive(false);
    }

    //##########################################################################
    void Update()
    {
        if (!TouchController.Instance.IsTouchUsed) {
            TouchController.Instance.IsTouchUsed = true;

            // Began and moved touches are swallowed without effect; the panel closes only when a
            // touch ends.
            if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded) {
                this.gameObject.SetActive(false);

                if (Application.loadedLevelName == "TutorialDeploy") {
                    EntryMainButtonsController.Instance.EnableAllButtons(true);
                    InventoryStatusController.Instance.Enable(true);
                } else if (Application.loadedLevelName == "TutorialGame") {
                    TGSManager.Instance.EnableAllButtons(true);
                    SkillListController.Instance.IsDisabled = false;
                    CounterEvadeController.Instance.EnableAllButtons(true);
                }
            }
        }
    }

    //##########################################################################
    public void Show(string text)
    {
        this.gameObject.SetActive(true);
        _text.SetText(text);

        // Each tutorial scene has its own set of controls, and this list must mirror the
        // re-enabling branch in Update, or a control stays locked after the panel closes.
        if (Application.loadedLevelName == "TutorialDeploy") {
            EntryMainButtonsController.Instance.EnableAllButtons(false);
            InventoryStatusController.Instance.Enable(false);
        } else if (Application.loadedLevelName == "TutorialGame") {
            TGSManager.Instance.EnableAllButtons(false);
            SkillListController.Instance.IsDisabled = true;
            CounterEvadeController.Instance.EnableAllButtons(false);
        }
    }
}
