/*
 * Fills one slot of a victory screen with a party member's face, name, level gain and experience
 * gain, or blanks it to show only the border when no player is given.
 */
using UnityEngine;

public class VictoryMemberController : MonoBehaviour
{
	[SerializeField]
	private GUITexture	_face;
	[SerializeField]
	private GUITexture	_border;
	[SerializeField]
	private GUIText		_name;
	[SerializeField]
	private GUIText		_levelUp;
	[SerializeField]
	private GUIText		_expUp;

	// Use this for initialization
	void Start ()
	{
		// Apply font
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		_levelUp.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		_expUp.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
	}
	
	// None(Enable = false)
	private void Enable(bool bEnabled)
	{
		// All texts
		_face.enabled = bEnabled;
		// The border is shown only when the slot is empty.
		_border.enabled = !bEnabled;
		_name.enabled = bEnabled;
		_levelUp.enabled = bEnabled;
		_expUp.enabled = bEnabled;
	}

	// Set player status data
	public void Set(Player player)
	{
		// None player
		if(player == null)
		{
			Enable(false);
		}
		// Set data
		else
		{
			Enable(true);
			
			// Set data
			_face.texture = player.DefPlayer.SmallFace;
			_name.text = player.DefPlayer.Name;
			_levelUp.text = "Lv " + (player.Level - player.OldLevel) + " Up(" + player.Level + ")";
			// Each level counts as 100 exp: level 3 with 80 exp rising to level 4 with 30 gives
			// 100 + 30 - 80, shown as "Exp +50".
			_expUp.text = "Exp +" + ((player.Level - player.OldLevel) * 100 + player.Exp - player.OldExp);
		}
	}
}
