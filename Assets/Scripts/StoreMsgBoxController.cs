/*
 * A sliding message box that persists across scenes and shows either Yes/No buttons or a single OK
 * button. Show sets the text, picks the buttons, slides in or appears at once, and locks touch
 * input. A button press closes the box the same way it opened, unlocks touch and reports 0 for
 * Yes, 1 for No and 2 for OK through OnButtonCallback.
 */
using UnityEngine;

public class StoreMsgBoxController: SlidingController {
	private static StoreMsgBoxController _instance = null;
	[SerializeField] private WordWrapController _message = null;
	[SerializeField] private GUITextureButtonController _yes = null;
	[SerializeField] private GUITextureButtonController _no = null;
	[SerializeField] private GUITextureButtonController _ok = null;
	private OnButtonDelegate OnButton = null;
	/// <summary>
	/// Remembers how the box was opened, so OnSelected closes it the same way.
	/// </summary>
	private bool _bImmediateMode = false;

	public static StoreMsgBoxController Instance {
		get { return _instance; }
	}

	public OnButtonDelegate OnButtonCallback {
		set { OnButton = value; }
	}

	new protected void Start() {
		base.Start();
		
		_message.GUIText.font = ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
	}
	
	void Awake() {
		_yes.OnSelectedCallback		= OnSelected;
		_no.OnSelectedCallback		= OnSelected;
		_ok.OnSelectedCallback		= OnSelected;
		
		_yes.IsLocker				= true;
		_no.IsLocker				= true;
		_ok.IsLocker				= true;
		
		_instance = this;
		// DontDestroyOnLoad keeps the box and its Instance alive across scene loads.
		DontDestroyOnLoad( gameObject );
	}
	
	void OnSelected(object sender) {
		if ( _bImmediateMode ) {
			// Immediate mode skips the slide by snapping to the hidden position before disabling
			// the box.
			_currentPos = _hidePos;
			_transform.position = _currentPos;
			
			Enable( false );
		} else {
			Show( false );
		}
		
		// Touch is unlocked before the callback runs, so a callback can open the box again and
		// relock touch.
		TouchController.Instance.IsLocked = false;
		
		// 콜백전용 함수를 호출한다.
		if ( OnButton != null ) {
			if ( _yes == sender ) {
				OnButton( 0 );
			} else if ( _no == sender ) {
				OnButton( 1 );
			} else if ( _ok == sender ) {
				OnButton( 2 );
			}
		}
	}
	
	public void Show( string message, bool bYesNo, bool bImmediateMode ) {
		_message.SetText( message );
		
		if ( bImmediateMode ) {
			Enable( true );
			
			// Immediate mode places the box at the origin instead of sliding it in.
			_currentPos = Vector3.zero;
			_transform.position = _currentPos;
		} else {
			Show( true );
		}
		
		_bImmediateMode = bImmediateMode;
		
		if ( bYesNo ) {
			_yes.gameObject.SetActive( true );
			_no.gameObject.SetActive( true );
			_ok.gameObject.SetActive( false );
		} else {
			_ok.gameObject.SetActive( true );
			_yes.gameObject.SetActive( false );
			_no.gameObject.SetActive( false );
		}
		
		TouchController.Instance.IsLocked = true;
	}
	
	public void Show( string message, bool bYesNo ) {
		Show( message, bYesNo, false );
	}
	
	public void ShowImmediately( string message, bool bYesNo ) {
		Show( message, bYesNo, true );
	}
}
