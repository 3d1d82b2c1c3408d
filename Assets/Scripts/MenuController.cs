/*
 * An in-game sliding menu whose six buttons act by index: 0 options, 1 close, 2 quick save, 3
 * quick load, 4 restart and 5 quit. Show records which of the Done, Cancel and Info buttons were
 * present, hides them along with the camera and menu buttons, and slides in. When the slide-out
 * ends after a close from the menu itself, OnDisappeared restores exactly those buttons. Save and
 * load go through ConfirmBoxController, and all menu buttons stay locked until the confirm
 * callback unlocks them. The hosting scene supplies the save, load, show, restart and quit actions
 * through the write-only callback properties.
 */
using UnityEngine;
using System;

public class MenuController : SlidingController
{
	private static MenuController _instance;

	[SerializeField]
	private GUITextureButtonController[] _buttons;
	[SerializeField]
	private MenuBackController _menuBack;
	[SerializeField]
	private string _quickSaveMent;
	[SerializeField]
	private string _quickLoadMent;
	[SerializeField]
	private string _tutorialMent;

	/// <summary>
	/// Presence of the Done, Cancel and Info buttons, in that order, at the time Show was last
	/// called.
	/// </summary>
	private bool[] _bPresentBackups;
	
	private OnWhateverDelegate OnQuickSave;
	private OnWhateverDelegate OnQuickLoad;
	private OnWhateverDelegate OnShow;
	private OnWhateverDelegate OnRestart;
	private OnWhateverDelegate OnQuit;

	/// <summary>
	/// When set, OnDisappeared leaves the other buttons hidden.
	/// </summary>
	private bool _bForcedHide;
	
	public static MenuController Instance { get { return _instance; } }
	public OnWhateverDelegate OnQuickSaveCallback { set { OnQuickSave = value; } }
	public OnWhateverDelegate OnQuickLoadCallback { set { OnQuickLoad = value; } }
	public OnWhateverDelegate OnShowCallback { set { OnShow = value; } }
	public OnWhateverDelegate OnRestartCallback { set { OnRestart = value; } }
	public OnWhateverDelegate OnQuitCallback { set { OnQuit = value; } }

	void Awake()
	{
		_bPresentBackups = new bool[3];
		if (_bPresentBackups == null)
		{
			AppHelper.Quit("Failed: _bPresentBackups = new bool[3]");
			return;
		}
		
		foreach (GUITextureButtonController button in _buttons)
		{
			button.OnSelectedCallback = new OnSelectedDelegate(OnSelected);
		}
		
		_instance = this;
	}

	private void OnSelected(System.Object sender)
	{
		// A sender that is not found leaves index equal to _buttons.Length, and nothing happens.
		int index = 0;
		for (; index < _buttons.Length; index++)
		{
			if (_buttons[index] == sender)
				break;
		}
		
		if (index < _buttons.Length)
		{
			switch (index)
			{
				case 0:
					// The options panel takes the menu's place: the menu buttons and the condition
					// panel are switched off at once and the backdrop stays.
					// OptionController.Show(false) turns them back on for caller 0.
					OptionController.Instance.Show(true, 0);
					ConditionController.Instance.EnableImmediately(false);
					EnableImmediately(false);
					_menuBack.gameObject.SetActive(true);
					break;
				case 1:
					_menuBack.FadeIn();
					Hide();
					// Hide sets the flag, and clearing it straight after means OnDisappeared will
					// restore the hidden buttons; a Hide called from elsewhere leaves the flag
					// set.
					_bForcedHide = false;
					break;
				case 2:
					if (OnQuickSave != null)
					{
						// In the tutorial scene no save is made, and only a notice is shown.
						if (Application.loadedLevelName == "TutorialGame")
						{
							EnableAllButtons(false);
							ConfirmBoxController.Instance.OnButtonCallback = new OnButtonDelegate(OnProtectQuickSaveConfirm);
							ConfirmBoxController.Instance.ShowImmediately(_tutorialMent, false);
						}
						else
						{
							// The save runs before the confirm box opens. SetQuickLoad in the
							// confirm callback then enables the load button if QuickSave.dat now
							// exists.
							OnQuickSave();
							EnableAllButtons(false);
							ConfirmBoxController.Instance.OnButtonCallback = new OnButtonDelegate(OnQuickSaveConfirm);
							ConfirmBoxController.Instance.ShowImmediately(_quickSaveMent, false);
						}
					}
					break;
				case 3:
					EnableAllButtons(false);
					ConfirmBoxController.Instance.OnButtonCallback = new OnButtonDelegate(OnQuickLoadConfirm);
					ConfirmBoxController.Instance.ShowImmediately(_quickLoadMent, true);
					break;
				case 4:
					if (OnRestart != null) OnRestart();
					break;
				case 5:
					if (OnQuit != null) OnQuit();
					break;
			}
		}
	}

	private void SetQuickLoad()
	{
		// The load button is enabled only when QuickSave.dat exists in the documents folder.
		if (System.IO.File.Exists(AppHelper.GetDocumentsPath() + "QuickSave.dat"))
		{
			_buttons[3].IsDisabled = false;
		}
		else
		{
			_buttons[3].IsDisabled = true;
		}
	}
	
	private void EnableAllButtons(bool bEnabled)
	{
		foreach (GUITextureButtonController button in _buttons)
		{
			// The buttons are locked through IsOnlyDisabled, while EnableImmediately deactivates
			// their objects instead.
			button.IsOnlyDisabled = !bEnabled;
		}
	}
	
	private void OnQuickSaveConfirm(int index)
	{
		SetQuickLoad();
		EnableAllButtons(true);
	}
	
	private void OnProtectQuickSaveConfirm(int index)
	{
		EnableAllButtons(true);
	}
	
	private void OnQuickLoadConfirm(int index)
	{
		// Index 0 from the confirm box means confirm; any other index only unlocks the menu.
		if (index == 0)
		{
			if (OnQuickLoad != null) OnQuickLoad();
		}
		
		EnableAllButtons(true);
	}
	
	protected override void OnDisappeared ()
	{
		if (!_bForcedHide)
		{
			CamDirButtonsController.Instance.Show(true);
			MenuButtonController.Instance.Show(true);
			if (_bPresentBackups[0]) DoneButtonController.Instance.Show(true);
			if (_bPresentBackups[1]) CancelButtonController.Instance.Show(true);
			if (_bPresentBackups[2]) InfoButtonController.Instance.Show(true);
		}
	}
	
	// -----------------------------------------------
	
	public void Show()
	{
		_bPresentBackups[0] = DoneButtonController.Instance.IsPresent;
		_bPresentBackups[1] = CancelButtonController.Instance.IsPresent;
		_bPresentBackups[2] = InfoButtonController.Instance.IsPresent;
		
		if (_bPresentBackups[0]) DoneButtonController.Instance.Show(false);
		if (_bPresentBackups[1]) CancelButtonController.Instance.Show(false);
		if (_bPresentBackups[2]) InfoButtonController.Instance.Show(false);
		CamDirButtonsController.Instance.Show(false);
		MenuButtonController.Instance.Show(false);
		
		SetQuickLoad();
		Show(true);
		_menuBack.FadeOut();
		
		if (OnShow != null) OnShow();
	}
	
	public void Hide()
	{
		// Normal game speed is restored on every hide.
		Time.timeScale = 1f;
		
		_bForcedHide = true;
		Show(false);
		ConditionController.Instance.Show(false, 0, 0, 0, 0, true);
	}
	
	public void EnableImmediately(bool bEnabled)
	{
		foreach (GUITextureButtonController button in _buttons)
		{
			button.gameObject.SetActive(bEnabled);
		}
	}
}
