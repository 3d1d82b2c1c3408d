// 1. namespace

using UnityEngine;

/// <summary>
/// Keeps exactly one of _tabControls focused and reports clicks through the OnTabChanged callback,
/// passing the tab's index.
/// </summary>
public class TabController : MonoBehaviour
{
    // 3. private

    // 3.2. variables

    [SerializeField]
    private     TabControlElement[]         _tabControls;
	[SerializeField]
	private		AudioClip					_tabSound;

    private     int                         _selectedTab;

    private     OnButtonDelegate            OnTabChanged;
	
	// 4 public
	// 4.1 property
    // select
    public int SelectedTab
    {
        get { return _selectedTab; }
        // Moves the focus without playing the sound or invoking the callback, so the caller must
        // handle the change itself.
        set
        {
            _selectedTab = value;
            for (int i = 0; i < _tabControls.Length; i++)
            {
                _tabControls[i].SetFocus(i == value);
            }
        }
    }

    public OnButtonDelegate OnTabChangedCallback { set { OnTabChanged = value; } }

    // 4.3 member functions

    // awake
    void Awake()
    {
        for (int i = 0; i < _tabControls.Length; i++)
        {
            // Tab 0 starts focused, which matches _selectedTab's default of 0.
            _tabControls[i].SetFocus(i == 0);

            _tabControls[i].OnSelectedCallback = OnSelected;
        }
    }

    // on selected
    private void OnSelected(object sender)
    {
        for(int i = 0; i < _tabControls.Length; i++)
        {
            // The previous tab is unfocused before the new one is focused, so clicking the
            // already-selected tab keeps it focused. The sender must be a TabControlElement or the
            // cast throws.
            if (_tabControls[i] == (TabControlElement)sender)
            {
                _tabControls[_selectedTab].SetFocus(false);

                _tabControls[i].SetFocus(true);

                _selectedTab = i;

 				// 탭 소리 추가
 				SoundCon.Instance.PlaySound(_tabSound);


                // With no callback set, the selection and sound still change; the callback, when
                // present, sees the updated _selectedTab.
                if (OnTabChanged != null)
                {
                    OnTabChanged(i);

                    break;
                }
            }
        }
    }

    // enable
    public void Enable(bool bEnabled)
    {
        foreach (TabControlElement tab in _tabControls)
        {
            // Only toggles whether tabs respond; the current selection and focus are left
            // unchanged.
            tab.IsDisabled = !bEnabled;
        }
    }
}
