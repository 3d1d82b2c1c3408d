/*
 * A one-button group that runs a caller's callback when its first button is pressed. Show keeps
 * the callback only while shown and drops it on hide, so a hidden button runs nothing.
 */
using UnityEngine;

public class CancelButtonController : ButtonGroupController
{
	private static CancelButtonController _instance;
	
	private OnWhateverDelegate OnButton;
	
	public static CancelButtonController Instance { get { return _instance; } }
	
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
