/*
 * Shows a stage's victory and defeat conditions and its name. Show fills the texts from condition
 * codes and the Ments arrays, then slides the panel in or out. Update hides it when an unused
 * touch ends, unless it was shown as persistent; in that case OnAppeared sets Time.timeScale to 0
 * and the panel is offset by _moveY.
 */
using UnityEngine;

public class ConditionController : SlidingController
{
	private static ConditionController _instance;
	[SerializeField]
	private GUITexture _back;
	[SerializeField]
	private GUIText _victory;
	[SerializeField]
	private GUIText _defeat;
	[SerializeField]
	private GUIText _stageName;
	[SerializeField]
	private UIPosFixerController _posFixer;
	[SerializeField]
	private int _moveY;
	[SerializeField]
	private string[] _victoryMents;
	[SerializeField]
	private string[] _defeatMents;
	private bool _bDontDisappearMyself;
	private string[] _stageNames;
	
	public static ConditionController Instance
	{
		get{ return _instance; }
	}
	
	/// <summary>
	/// Needs one name per LangSettings.Lang value in enum order, because Show indexes it by the
	/// current language.
	/// </summary>
	public string[] StageNames { set{ _stageNames = value; } }
	
	private void Awake()
	{
		_instance = this;
	}

	protected void Start()
	{
		base.Start();
		
		//クエスト名
		_stageName.font = ControlTower.Instance.Fonts[0];
		_victory.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_defeat.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
	}

	/// <summary>
	/// Dismissal needs the touch still unclaimed this frame and the panel fully appeared, and a
	/// persistent panel ignores touches.
	/// </summary>
	protected void Update()
	{
		base.Update();
		
		//画面タッチされたら消える
		if( !_bDontDisappearMyself && !TouchController.Instance.IsTouchUsed && IsAppeared &&
				TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded )
			Show( false, 0, 0, 0, 0, false );
	}
	
	protected override void OnAppeared()
	{
		if( _bDontDisappearMyself ) Time.timeScale = 0.0f;
	}
	
	/// <summary>
	/// For victory codes, 0 and 2 use their text as is, 1 names a character found in CharCon by
	/// object ID, 3 names a player found by character ID, and 4 inserts victoryValue into its text.
	/// Defeat codes 0 to 2 work the same way with _defeatMents. Each code indexes its array
	/// directly, so the arrays need entries at those positions. A missing character or an unknown
	/// code gives an empty text, and on hide only the base Show runs and the texts stay as they
	/// were.
	/// </summary>
	public void Show( bool bShow, int victoryCondition, int victoryValue, int defeatCondition, int defeatValue, bool bDontDisappearYourself )
	{
		//表示命令なら、各値を受け取る。
		if( bShow )
		{
			//勝利条件
			if( victoryCondition == 0 || victoryCondition == 2 ) _victory.text = _victoryMents[victoryCondition];
			//指定キャラクター
			else if( victoryCondition == 1 )
			{
				CharInfo character = CharCon.Instance.Find( victoryValue );
				_victory.text = character == null ? string.Empty : string.Format( _victoryMents[victoryCondition], character.DefChar.Name );
			}
			//指定プレイヤーキャラクター
			else if( victoryCondition == 3 )
			{
				int index = Players.Instance.FindByID( victoryValue );
				_victory.text = index == -1 ? string.Empty : string.Format( _victoryMents[victoryCondition], Players.Instance[index].DefChar.Name );
			}
			//指定ターン生存
			else if( victoryCondition == 4 )
				_victory.text = string.Format( _victoryMents[victoryCondition], victoryValue );
			//存在しない条件
			else
				_victory.text = string.Empty;
			//敗北条件
			if( defeatCondition == 0 ) _defeat.text = _defeatMents[defeatCondition];
			//指定プレイヤーキャラクター
			else if( defeatCondition == 1 )
			{
				int index = Players.Instance.FindByID( defeatValue );
				_defeat.text = index == -1 ? string.Empty : string.Format( _defeatMents[defeatCondition], Players.Instance[index].DefChar.Name );
			}
			//指定ターン
			else if( defeatCondition == 2 )
				_defeat.text = string.Format( _defeatMents[defeatCondition], defeatValue );
			//存在しない条件
			else
				_defeat.text = string.Empty;
			
			//ステージ名を更新する。
			_stageName.text = _stageNames[(int)LangSettings.Current];
			
			//表示設定を行う。
			_bDontDisappearMyself = bDontDisappearYourself;
			
			//通常表示では元に戻す。
			if( bDontDisappearYourself ) _posFixer.SetPos( 0, _moveY );
			else _posFixer.SetPos( 0, 0 );
		}
		Show( bShow );
	}
	
	/// <summary>
	/// Switches the GameObject on or off directly, without sliding.
	/// </summary>
	public void EnableImmediately( bool bEnabled )
	{
		gameObject.SetActive( bEnabled );
	}
}
