/*
 * Shows a status window for one unit: name, level, experience, face, abilities, HP, AP and TP with
 * gauges, plus its skill list. Awake publishes the instance through Instance and wires the quit
 * button; Start assigns fonts and then hides the window until Show activates it. Show disables the
 * camera direction buttons, and OnQuit closes the skill window, hides this one, re-enables those
 * buttons and finally calls the turn-system callback.
 */
using UnityEngine;

public class UnitStatusController : MonoBehaviour
{
	// Static instance
	static private UnitStatusController	_instance = null;
	
	// Inspecter Settings
	[SerializeField]
	private AllSkillListController		_skillList;		// Skill list by all skill category
	[SerializeField]
	private GUITextureButtonController	_quit;
	[SerializeField]
	private GUIText	_name;							// Name
	[SerializeField]
	private GUIText	_level;							// Level
	[SerializeField]
	private GUIText	_exp;							// Exp
	[SerializeField]
	private GUITexture _face;						// Face
	[SerializeField]
	private GUIText[]	_abilities;					// Array of ability
	[SerializeField]
	private GUIText			_hp;					// HP
	[SerializeField]
	private GUIText			_ap;					// AP
	[SerializeField]
	private GUIText			_tp;					// TP
	[SerializeField]
	private GUITextureGaugeController _hpGauge;
	[SerializeField]
	private GUITextureGaugeController _apGauge;
	[SerializeField]
	private GUITextureGaugeController _tpGauge;
	[SerializeField]
	private AllSkillListElementConController _elementCon;	// Element of skill list

	private OnWhateverDelegate	OnQuitButton;		// Callback BattleTurnSystem

//================================================================================
//  Initialize
//--------------------------------------------------------------------------------
	void Awake()
	{
		_quit.OnSelectedCallback = OnQuit;
		// Each Awake overwrites _instance, so with several such objects the last one awakened is
		// the one returned.
		_instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_level.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		_exp.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		foreach(GUIText text in _abilities)
			text.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_hp.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_ap.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_tp.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		// Hidden after the fonts are set, so the window starts closed with its fonts ready for the
		// first Show.
		gameObject.SetActive(false);
	}

//--------------------------------------------------------------------------------
	// Close button
	private void OnQuit(object sender)
	{
		// Hide skill widow if its shown
		_skillList.CloseSkillWindow ();
		// Hide this window
		gameObject.SetActive(false);
		// Enable character direction buttons
		CamDirButtonsController.Instance.EnableButtons(true);

		// Callback turn system
		if(OnQuitButton != null)
		{
			OnQuitButton();
		}
	}

	public OnWhateverDelegate OnQuitButtonCallback
	{
		set{ OnQuitButton = value; }
	}

	public static UnitStatusController Instance
	{
		get{return _instance;}
	}

	public bool IsActivated
	{
		get{ return gameObject.activeSelf; }
	}
	
	// Show status of unit
	public void Show(UnitInfo unit)
	{
		// Show
		gameObject.SetActive(true);

		// Classify player and enemy
		Player player = unit as Player;
		
		// Set data
		_name.text = unit.DefChar.Name;
		_level.text = unit.Level.ToString();
		// Experience is shown out of 100; units that are not Player show "- / -".
		_exp.text = player != null ? player.Exp + "/100" : "- / -";
		_face.texture = unit.DefChar.SmallFace;
		// Each ability is shown as current value plus fixer, so 12 and 3 give "12(+3)".
		for(int i = 0; i < _abilities.Length; i++)
			_abilities[i].text = "" + unit.GetCurrentAbility(i) + "(+" + unit.GetAbilityFixer(i) + ")";
		_hp.text = "" + unit.HP + "/" + unit.GetCurrentAbility(Ability.Kind.kHitPoint);
		_hpGauge.SetImmediately(unit.HP, unit.GetCurrentAbility(Ability.Kind.kHitPoint));
		_ap.text = "" + unit.Mana + "/" + unit.GetCurrentAbility(Ability.Kind.kMana);
		_apGauge.SetImmediately(unit.Mana, unit.GetCurrentAbility(Ability.Kind.kMana));
		// TP uses a fixed maximum of 100 for both text and gauge.
		_tp.text = "" + unit.SequenceValue + "/" + 100;
		_tpGauge.SetImmediately(unit.SequenceValue, 100);
		// The element controller is assigned before the list's Show runs.
		_skillList.ElementCon = _elementCon;
		_skillList.Show(unit);
		
		// Disable direction buttons
		CamDirButtonsController.Instance.EnableButtons(false);
	}
}
