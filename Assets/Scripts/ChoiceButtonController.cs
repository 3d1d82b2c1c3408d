/*
 * Adds a check mark and a label to a button. Select shows the check and turns the label black, or
 * hides the check and turns the label grey at 0.3.
 */
using UnityEngine;

public class ChoiceButtonController : GUITextureButtonController
{
	[SerializeField]
	private GUITexture _check;
	[SerializeField]
	private GUIText _text;
	
	public string Text { set { _text.text = value; } }

	public void Select( bool bSelected )
	{
		_check.enabled = bSelected;
		_text.material.color = bSelected ? Color.black : new Color( 0.3f, 0.3f, 0.3f, 1.0f );
	}
	
	public void SetFont()
	{
		_text.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		// A fresh material for each label lets Select's colour change affect only this text.
		_text.material = new Material( _text.font.material );
	}
}
