// 1. namespace

using UnityEngine;

/// <summary>
/// Character screen with a status panel, an inventory tab and a skill tab, plus prev/next to step
/// through party members.
/// </summary>
public class InventoryStatusController : MonoBehaviour
{
    // 3. private

    // 3.1. variables

    private                 static  InventoryStatusController       _instance;

    [SerializeField]
    private                 StatusController                        _status;

    [SerializeField]
    private                 TabController                           _tab;

    [SerializeField]
    private                 AllSkillListController                  _skillList;

    [SerializeField]
    private                 InventoryController                     _inventory;

    [SerializeField]
    private                 GUITextureButtonController              _quit;

    [SerializeField]
    private                 GUITextureButtonController              _prev;

    [SerializeField]
    private                 GUITextureButtonController              _next;

 	[SerializeField]
	private                 AudioClip                               _buttonSound;
	[SerializeField]
	private                 AudioClip                               _quitSound;

    private                 Player                                  _player;

    // 4 public

    // 4.1 property

    public static InventoryStatusController Instance { get { return _instance; } }

    public bool IsActivated { get { return this.gameObject.activeSelf; } }

    // 4.3 member functions

    void Awake()
    {
        // Callbacks are wired in Awake so they are set before Start hides the object.
        _tab.OnTabChangedCallback = OnTabChanged;

        _quit.OnSelectedCallback = OnQuit;

        _prev.OnSelectedCallback = OnPrev;

        _next.OnSelectedCallback = OnNext;

        _instance = this;
    }

    private void Start()
    {
        // Hidden in Start rather than Awake so other Awake calls can still reach Instance and wire
        // containers first.
        this.gameObject.SetActive(false);
    }

    // on tab changed
    private void OnTabChanged(int id)
    {
        // Tab 0 is inventory and tab 1 is the skill list; the status panel mode follows the same
        // index.
        _status.Mode = id;

        switch (id)
        {
            case 0:
                _inventory.Show(_player);
                _skillList.CloseSkillWindow();
                break;

            case 1:
                // Passing null hides the inventory while skills are shown.
                _inventory.Show(null);
                _skillList.CloseSkillWindow();
                _skillList.Show(_player);
                break;
        }

        // 튜토리얼에서 적당한 버튼 보여주기
        if (Application.loadedLevelName == "TutorialDeploy")
        {
            // At tutorial step 2 the short arrow points at the inventory tab and hides on any
            // other tab.
            if (ImmortalCon.TutorialStep == 2)
            {
                switch (id)
                {
                    // inven (굉장히 테크니컬 하게 가자.)
                    case 0:
                        ShortArrowController.Instance.Show(-81, 223);
                        break;

                    // stat
                    default:
                        ShortArrowController.Instance.Hide();
                        break;
                }
            }
        }

    }

    // on click quit button
    private void OnQuit(object sender)
    {
        // At tutorial step 2 the screen refuses to close and shows a dialog instead, so the player
        // must finish equipping first.
        if (Application.loadedLevelName == "TutorialDeploy")
        {
            if (ImmortalCon.TutorialStep == 2)
            {
                // * 튜토리얼 4 (장착 완료후 튜토리얼 메세지) (ALL)
                // 안녕? 이렇게 아이템 장착 후에는 아이템 정보 창을 닫아주면 돼.
                TDSManager.Instance.ShowDialog(2);
                return;
            }
            else if (ImmortalCon.TutorialStep == 3)
            {
                ShortArrowController.Instance.Hide();

                LongArrowController.Instance.Show();

                // * 튜토리얼 7 (파티 능력치)
                // 이 버튼은 파티의 능력치를 보여줘. 
                // 이렇게 보니까 카이드가 잘해준 것이 확실히 보이지 않니? 어쩐지 아까까지 나보다 잘하니 마니 투덜대더니... 
                // 피에스타는 설정 옵션이 아니라서 계속 보여줄거야. 사실 초보자들이 설정 옵션을 만질 일은 없을 것 같기도 하고..
                TDSManager.Instance.ShowDialog(4);
                // Step 3 advances to 4 on closing; step 4 keeps the long arrow visible after every
                // later close.
                ImmortalCon.TutorialStep = 4;
            }
            else if (ImmortalCon.TutorialStep == 4)
            {
                LongArrowController.Instance.Show();
            }
        }

        SoundCon.Instance.PlaySound(_quitSound);

        _inventory.Show(null);
        _skillList.CloseSkillWindow();

        this.gameObject.SetActive(false);
        
        // Cleared after hiding; prev/next dereference _player, so they only work while the screen
        // is open.
        _player = null;

        EntryController.Instance.EnableImmediately(true);

        // 메인 버튼 보여주기
        EntryMainButtonsController.Instance.EnableImmediately(true);

    }

    // on click prev button
    private void OnPrev(object sender)
    {
        // GetPrev/GetNext return null at the ends of the list, in which case nothing happens and
        // no sound plays.
        Player prev = EntryController.Instance.GetPrev(_player.DefPlayer.ID);
        if (prev != null)
        {
 			SoundCon.Instance.PlaySound(_buttonSound);
            this.Show(prev);
        }
    }

    // on click next button
    private void OnNext(object sender)
    {
        Player next = EntryController.Instance.GetNext(_player.DefPlayer.ID);
        if (next != null)
        {
			SoundCon.Instance.PlaySound(_buttonSound);
            this.Show(next);
        }
    }

    // show
    public void Show(Player player, bool bForcedInventory)
    {
        _player = player;

        _status.Set(player);

        this.gameObject.SetActive(true);

        // Forcing also moves the tab focus so the highlighted tab matches the content shown.
        if (bForcedInventory == true)
        {
            _tab.SelectedTab = 0;//인벤탭으로 강제
        }

        // Called directly because setting SelectedTab does not fire the tab-changed callback.
        OnTabChanged((bForcedInventory == true) ? 0 : _tab.SelectedTab);

        EntryController.Instance.EnableImmediately(false);

        // 메인 버튼 감추기
        EntryMainButtonsController.Instance.EnableImmediately(false);
        
        // 튜토리얼에서 적당한 버튼 보여주기
        if (Application.loadedLevelName == "TutorialDeploy")
        {
            if (ImmortalCon.TutorialStep == 1)
            {
                // 숏애로우가 나타나서 "정보 무기" 버튼을 가리켜줌. (TUTORIAL)
                ShortArrowController.Instance.Show(-81, 223);

                //  * 튜토리얼 3 (아이템 장착)
                // 지혜가 먼저 무기와 방어구를 장착해도 되겠니?
                TDSManager.Instance.ShowDialog(1);
                // Step 1 advances to 2 the first time the screen opens in the tutorial.
                ImmortalCon.TutorialStep = 2;
            }
            else if (ImmortalCon.TutorialStep == 4)
            {
                // 롱애로우도 감춰줌.
                LongArrowController.Instance.Hide();
            }
        }
    }
    
    public void Show(Player player)
    {
        Show(player, false);
    }

    // enable buttons
    public void Enable(bool bEnabled)
    {
        _tab.Enable(bEnabled);

        _quit.IsDisabled = !bEnabled;

        _next.IsDisabled = !bEnabled;

        _prev.IsDisabled = !bEnabled;
    }

    /// <summary>
    /// Element containers are injected from outside and must be set before Show is called.
    /// </summary>
    public void SetContainer(InvenAccessoryConController accessory, AllSkillListElementConController skillList)
    {
        _inventory.AccessoryCon = accessory;
        _skillList.ElementCon = skillList;
    }
}
