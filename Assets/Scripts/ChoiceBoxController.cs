/*
 * Runs a two-option choice box. Show(text1, text2) sets the labels, clears both checks and resets
 * Selected to -1, then slides the box in. A first click on a button checks it and unchecks the
 * other, and clicking the already checked button closes the box, so Selected holds 0 or 1 once it
 * closes.
 */
using UnityEngine;

public class ChoiceBoxController : SlidingController
{
	private static ChoiceBoxController _instance;
	[SerializeField]
	private ChoiceButtonController[] _buttons;
	private int _selected = -1;
	
	public static ChoiceBoxController Instance { get { return _instance; } }
	public int Selected { get { return _selected; } }
	
	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Buttons are told apart by reference, and a sender that is neither button is ignored.
	/// </summary>
	private void OnSelected( Object sender )
	{
		//0は「はい」。
		if( _buttons[0] == sender )
		{
			//まだ選択されていないなら、選択状態にする。
			if( _selected != 0 )
			{
				_selected = 0;
				_buttons[0].Select( true );
				_buttons[1].Select( false );
			}
			//クリックで選択済みならボックスを閉じる。
			else
			{
				Show( false );
			}
		}
		//1は「いいえ」
		else if( _buttons[1] == sender )
		{
			//まだ選択されていないなら、選択状態にする。
			if( _selected != 1 )
			{
				_selected = 1;
				_buttons[0].Select( false );
				_buttons[1].Select( true );
			}
			//クリックで選択済みならボックスを閉じる。
			else
			{
				Show( false );
			}
		}
	}

	protected void Start()
	{
		base.Start();
		foreach( ChoiceButtonController button in _buttons )
		{
			button.OnSelectedCallback = new OnSelectedDelegate( OnSelected );
			button.SetFont();
		}
	}
	
	protected override void EnableControls( bool bEnable )
	{
		foreach( ChoiceButtonController button in _buttons ) button.IsDisabled = !bEnable;
	}
	
	public void Show( string text1, string text2 )
	{
		_selected = -1;
		_buttons[0].Text = text1;
		_buttons[0].Select( false );
		_buttons[1].Text = text2;
		_buttons[1].Select( false );
		
		//最後に自分を表示する。
		Show( true );
	}
}
