/*
 * Fills a player's status panel with name, level, experience, face, per-ability values,
 * occupation, and weapon and armor texts. Set copies everything from the given player and
 * remembers it, so a later Mode change redraws the same player. Start assigns the fonts from
 * ControlTower once.
 */
using UnityEngine;

public class StatusController: MonoBehaviour {
	[SerializeField] private GUIText _name = null;
	[SerializeField] private GUIText _level = null;
	[SerializeField] private GUIText _exp = null;
	[SerializeField] private GUITexture _face = null;
	[SerializeField] private GUIText[] _abilities = null;
	[SerializeField] private GUIText _job = null;
	[SerializeField] private GUIText _weapon = null;
	[SerializeField] private GUIText _armor = null;
	[SerializeField] private GUIText _weaponAbility = null;
	[SerializeField] private GUIText _armorAbility = null;
	
	private Player _player = null;
	/// <summary>
	/// Mode 0 shows the accessory's bonus for each ability; any other value shows GetAbilityFixer
	/// instead.
	/// </summary>
	private int _mode = 0;
	
	
	// Properties ..............................................................
	public int Mode {
		set {
			_mode = value;
			
			// Before the first Set there is nothing to redraw, so setting Mode only stores the
			// value.
			if ( _player != null ) {
				Set( _player );
			}
		}
	}
	
	// Methods .................................................................
	void Start() {
		_name.font			= ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_level.font			= ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		_exp.font			= ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		
		_job.font			= ControlTower.Instance.Fonts[3];
		_weapon.font		= ControlTower.Instance.Fonts[3];
		_armor.font			= ControlTower.Instance.Fonts[3];
		
		_weaponAbility.font = ControlTower.Instance.Fonts[3];
		_armorAbility.font	= ControlTower.Instance.Fonts[3];
		
		foreach ( GUIText g in _abilities ) {
			g.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		}
	}
	
	public void Set( Player player ) {
		_name.text		= player.DefChar.Name;
		_level.text		= player.Level.ToString();
		// Experience is always shown out of 100, for example "42/100".
		_exp.text		= player.Exp + "/100";
		_face.texture	= player.DefChar.SmallFace;
		
		for ( int i=0; i<_abilities.Length; ++i ) {
			if ( _mode == 0 ) {
				if ( player.ItemAccessory != null ) {
					// The accessory's Change array needs at least as many entries as _abilities. A
					// bonus above zero is shown in red, anything else in black.
					_abilities[i].text = player.GetCurrentAbility( i ) + "(+" + player.ItemAccessory.Change[i] + ")";
					_abilities[i].color = player.ItemAccessory.Change[i] > 0 ? Color.red : Color.black;
				} else {
					_abilities[i].text  = player.GetCurrentAbility( i ) + "(+0)";
					_abilities[i].color = Color.black;
				}
			} else {
				_abilities[i].text	= player.GetCurrentAbility( i ) + "(+"
										+ player.GetAbilityFixer( i ) + ")";
				
				_abilities[i].color =
						player.GetAbilityFixer( i ) > 0 ? Color.red : Color.black;
			}
		}

		_job.text				= player.DefPlayer.Occupation.Name;
		
		// Missing equipment shows placeholder text, with "(-)" in place of the ability string.
		_weapon.text			= player.ItemWeapon != null ? player.ItemWeapon.Name
															: "No Weapon";
		_weaponAbility.text		= player.ItemWeapon != null ? "(" +
											player.ItemWeapon.GetAbilityString()
											+ ")" : "(-)";
		_armor.text				= player.ItemArmor != null ? player.ItemArmor.Name
															: "No Armor";
		_armorAbility.text		= player.ItemArmor != null ? "(" +
											player.ItemArmor.GetAbilityString() +
											")" : "(-)";
		
		// The player is stored last, so Mode changes reuse it.
		_player = player;
	}
}
