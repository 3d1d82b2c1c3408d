/*
 * Shows a modal message box with Yes/No or OK buttons. Show sets the text, slides the box in or
 * places it at once, shows only the matching buttons and locks TouchController. Pressing a button
 * hides the box the same way it appeared, unlocks touch, then reports 0 for Yes, 1 for No or 2 for
 * OK to the callback.
 */
using UnityEngine;

public class ConfirmBoxController : SlidingController
{
	private static ConfirmBoxController _instance;
	[SerializeField]
	private GUIText _message;
	[SerializeField]
	private GUITextureButtonController _yes;
	[SerializeField]
	private GUITextureButtonController _no;
	[SerializeField]
	private GUITextureButtonController _ok;
	private OnButtonDelegate OnButton;
	private bool _bImmediateMode;
	
	public static ConfirmBoxController Instance
	{
		get{ return _instance; }
	}
	
	/// <summary>
	/// The callback is kept across boxes until it is replaced, and while it is null presses are not
	/// reported.
	/// </summary>
	public OnButtonDelegate OnButtonCallback { set{ OnButton = value; } }

	protected void Start()
	{
		base.Start();
		_message.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
	}
	
	private void Awake()
	{
		_yes.OnSelectedCallback = new OnSelectedDelegate( OnSelected );
		_no.OnSelectedCallback = new OnSelectedDelegate( OnSelected );
		_ok.OnSelectedCallback = new OnSelectedDelegate( OnSelected );
		_yes.IsLocker = true;
		_no.IsLocker = true;
		_ok.IsLocker = true;
		_instance = this;
	}

	/// <summary>
	/// Hiding and unlocking happen before the callback runs, so the callback can open a new box at
	/// once.
	/// </summary>
	private void OnSelected( object sender )
	{
		//スライドアウトもしくは即時消去する。
		if( _bImmediateMode )
		{
			// Immediate mode skips sliding by jumping straight to the hidden position.
			_currentPos = _hidePos;
			_transform.position = _currentPos;
			Enable( false );
		}
		else
		{
			Show( false );
		}
		TouchController.Instance.IsLocked = false;
		if( OnButton != null )
		{
			if( _yes == sender ) OnButton( 0 );
			else if( _no == sender ) OnButton( 1 );
			else if( _ok == sender ) OnButton( 2 );
		}
	}
	
	public void Show( string message, bool bYesNo, bool bImmediateMode )
	{
		_message.text = message;
		//即時表示する場合
		if( bImmediateMode )
		{
			Enable( true );
			_currentPos = Vector3.zero;
			_transform.position = _currentPos;
		}
		//スライド式で表示する場合
		else
		{
			Show( true );
		}
		_bImmediateMode = bImmediateMode;
		if( bYesNo == true )
		{
			_ok.gameObject.SetActive( false );
			_yes.gameObject.SetActive( true );
			_no.gameObject.SetActive( true );
		}
		else
		{
			_ok.gameObject.SetActive( true );
			_yes.gameObject.SetActive( false );
			_no.gameObject.SetActive( false );
		}
		TouchController.Instance.IsLocked = true;
	}
	
	//スライド式で表示する。
	public void Show( string message, bool bYesNo )
	{
		Show( message, bYesNo, false );
	}
	
	//即時表示する場合
	public void ShowImmediately( string message, bool bYesNo )
	{
		Show( message, bYesNo, true );
	}
}
