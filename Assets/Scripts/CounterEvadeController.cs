/*
 * Shows a row of buttons and reports the pressed one, by its array index, to the callback given to
 * Show. Button 0 is the one Show can disable, and passing a null callback hides the panel. The
 * panel hides itself in Start, after every button's callback has been wired.
 */
using UnityEngine;

public class CounterEvadeController : MonoBehaviour {
	static CounterEvadeController _instance;

	[SerializeField]
	GUITextureButtonController[] _buttons;

	OnButtonDelegate OnButton;

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		foreach(GUITextureButtonController cont in _buttons)
			cont.OnSelectedCallback = OnSelected;
		this.gameObject.SetActive(false);
	}

	void OnSelected(Object sender)
	{
		for(int i = 0; i < _buttons.Length; i++) {
			if(sender == _buttons[i]) {
				if(OnButton != null)
					OnButton(i);
			}
		}
	}

	public static CounterEvadeController Instance { get { return _instance; } }
	public bool IsPresent { get { return this.gameObject.activeSelf; } }

	public void Show(bool bDisableCounter, int counterTP, int currentTP, OnButtonDelegate onButtonCallback)
	{
		_buttons[0].IsDisabled = bDisableCounter;
		OnButton = onButtonCallback;
		if(OnButton != null)
			this.gameObject.SetActive(true);
		else
			this.gameObject.SetActive(false);
	}

	public void EnableAllButtons(bool bEnabled)
	{
		foreach(GUITextureButtonController cont in _buttons)
			cont.DisableOnly(!bEnabled);
	}
}
