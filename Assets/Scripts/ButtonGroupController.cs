/*
 * Serves as the base for sliding button panels. Start points every button's selection callback at
 * OnSelected, which subclasses override, and enabling controls sets each button's IsDisabled.
 */
using UnityEngine;

public class ButtonGroupController : SlidingController
{
	[SerializeField]
	protected GUITextureButtonController[] _buttons;
	
	protected void Start()
	{
		base.Start();
		// The delegate is assigned, not added, so it replaces any earlier callback on each button.
		foreach( GUITextureButtonController button in _buttons ) button.OnSelectedCallback = new OnSelectedDelegate( OnSelected );
	}
	
	protected virtual void OnSelected( Object sender )
	{
	}
	
	protected override void EnableControls( bool bEnable )
	{
		EnableButtons( bEnable );
	}
	
	public void Show( bool bShow )
	{
		base.Show( bShow );
	}
	
	public void EnableButtons( bool bEnabled )
	{
		foreach( GUITextureButtonController button in _buttons ) button.IsDisabled = !bEnabled;
	}
}
