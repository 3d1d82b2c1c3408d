/*
 * Fills the level-up description with the level, name, face and one line per ability in the form
 * "15 (+2)", that is, the current value and the gain from this level-up. When no skill was gained,
 * the position fixer moves the block by _changePosY.
 */
using UnityEngine;

public class LevelUpDescController : MonoBehaviour
{
	[SerializeField]
	private GUIText _level;
	[SerializeField]
	private GUITexture _face;
	[SerializeField]
	private GUIText _name;
	[SerializeField]
	private GUIText[] _abilities;
	
	[SerializeField]
	private int _changePosY;
	[SerializeField]
	private UIPosFixerController _posFixer;

	void Start()
	{
		_level.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontS];
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		foreach (GUIText ability in _abilities)
		{
			ability.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		}
	}
	
	// -----------------------------------------------
	
	public void Set(UnitInfo unit, bool bAcquireSkill)
	{
		_level.text = unit.Level.ToString();
		_name.text = unit.DefChar.Name;
		_face.texture = unit.DefChar.SmallFace;
		for (int i = 0; i < _abilities.Length; i++)
		{
			// Every unit passed here is read as a Player in order to get its level-up gains.
			Player player = unit as Player;
			_abilities[i].text = unit.GetCurrentAbility(i) + " (+" + player.GetIncByLevelUp(i) + ")";
		}
		_posFixer.SetPos(0, bAcquireSkill ? 0 : _changePosY);
	}
}
