/*
 * A one-button group whose first button opens the in-game menu through MenuController's shared
 * instance.
 */
using UnityEngine;

public class MenuButtonController : ButtonGroupController
{
	private static MenuButtonController _instance;
	
	public static MenuButtonController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}
	
	protected override void OnSelected(Object sender)
	{
		if (sender == _buttons[0])
		{
			MenuController.Instance.Show();
		}
	}
}
