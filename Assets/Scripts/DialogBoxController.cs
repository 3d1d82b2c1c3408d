/*
 * Shows a conversation box with a portrait, a speaker name and wrapped text. Show opens the box at
 * once if it is not present, only swaps the text when the same speaker talks again, and otherwise
 * queues the new line and slides out. OnDisappeared then shows the queued line or marks the talk
 * over. Update claims touches while the box is up and ends or hides it when a touch ends.
 */
using UnityEngine;

public class DialogBoxController : SlidingController
{
	private static DialogBoxController _instance;
	[SerializeField]
	private GUITexture _face;
	[SerializeField]
	private WordWrapController _text;
	[SerializeField]
	private GUIText _name;
	private float _portraitCenter;
	private float _portraitBottom;
	private Texture _nextFace;
	private string _nextName;
	private string _nextText;
	private bool _bDisappearOnTouched;
	private bool _bOver;
	
	public static DialogBoxController Instance
	{
		get{ return _instance; }
	}
	
	public bool IsOver { get{ return _bOver; } }
	
	public bool DisappearOnTouched { set{ _bDisappearOnTouched = value; } }
	
	private void Awake()
	{
		// Each face is recentred on this point: with an inset x of 10 and a width of 100 the
		// centre is 60, so an 80 pixel face is placed at x 20.
		_portraitCenter = _face.pixelInset.x + _face.pixelInset.width / 2.0f;
		_portraitBottom = _face.pixelInset.y;
		_instance = this;
	}

	protected void Start()
	{
		base.Start();
		
		//font
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_text.GUIText.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
	}

	protected void Update()
	{
		base.Update();
		
		//会話表示中かつ画面タッチされていない場合
		if( OnUpdate == null && !TouchController.Instance.IsTouchUsed && gameObject.activeSelf && !_bOver )
		{
			// The touch is claimed on every frame the box is up, not only when the touch ends.
			TouchController.Instance.IsTouchUsed = true;
			if( TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded )
			{
				//会話を自身を消して終了させる場合
				if( _bDisappearOnTouched ) Show( false );
				//会話を終了させる場合
				else _bOver = true;
			}
		}
	}
	
	protected override void OnDisappeared()
	{
		//会話予約がある場合
		if( _nextFace != null )
			Show( _nextFace, _nextName, _nextText );
		//会話予約がない場合
		else
			_bOver = true;
	}
	
	public void Show( Texture face, string name, string text )
	{
		//nullならダイアログを閉じる
		if( face == null )
		{
			Show( false );
		}
		else
		{
			_bOver = false;
			// Reset on every call, so a caller that wants the box to stay after the last touch
			// must set DisappearOnTouched to false after Show.
			_bDisappearOnTouched = true;
			//文書が現れていないのであれば、すぐに表示する。
			if( !IsPresent )
			{
				_face.texture = face;
				_face.pixelInset = new Rect( _portraitCenter - face.width / 2, _portraitBottom, face.width, face.height );
				_name.text = name;
				_text.SetText( text );
				// Clearing the queue here ends the chain started from OnDisappeared.
				_nextFace = null;
				_nextName = null;
				_nextText = null;
				Show( true );
			}
			//名前が一致するのであれば、テキストだけ変更すればよい。
			else if( name == _name.text )
			{
				_name.text = name;
				_text.SetText( text );
			}
			//名前が一致しないのであれば、会話を待機した上でダイアログを移動させる。
			else
			{
				_nextFace = face;
				_nextName = name;
				_nextText = text;
				Show( false );
			}
		}
	}
}
