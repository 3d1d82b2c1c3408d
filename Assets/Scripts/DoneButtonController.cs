/*
 * A one-button group that runs a caller's callback when its first button is pressed. Show stores
 * the callback only when showing and clears it when hiding, so a stale callback never fires.
 */
using UnityEngine;

public class DoneButtonController : ButtonGroupController
{
	private static DoneButtonController _instance;
	
	private OnWhateverDelegate OnButton;
	
	public static DoneButtonController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}
	
	protected override void OnSelected(Object sender)
	{
		if (sender == _buttons[0] && OnButton != null)
		{
			OnButton();
		}
	}
	
	// -----------------------------------------------

	public void Show(bool bShow, OnWhateverDelegate onButtonCallback)
	{
		if (bShow)
			OnButton = onButtonCallback;
		else
			OnButton = null;
		
		Show(bShow);
	}
}
