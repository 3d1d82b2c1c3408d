/*
 * Shows one selectable row of a skill list: an icon chosen from the skill's first effect, plus
 * name, description, power, range, area, mana cost and a selection highlight. Start assigns fonts.
 * Set fills every field and clears the highlight. Select toggles the highlight and Enable toggles
 * the whole row.
 */
using UnityEngine;

public class SkillListElementController : MonoBehaviour
{
	[SerializeField]
	private GUITexture _icon;
	[SerializeField]
	private GUIText _skillName;
	[SerializeField]
	private GUIText _power;
	[SerializeField]
	private GUIText _range;
	[SerializeField]
	private GUIText _effectRange;
	[SerializeField]
	private GUIText _mana;
	[SerializeField]
	private WordWrapController _desc;
	[SerializeField]
	private GUITexture _selection;
	
	private Transform _transform;

	public Transform Transform
	{
		get { return _transform; }
	}

	public string SkillName
	{
		get { return _skillName.text; }
	}
	
	void Awake()
	{
		_transform = transform;
	}
	
	void Start()
	{
		_skillName.font = ControlTower.Instance.Fonts[3];
		_desc.GUIText.font = ControlTower.Instance.Fonts[3];

		_power.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_range.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_effectRange.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_mana.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
	}

	public void Set(DefSkilledChar.DefSkillRef skillRef, UnitInfo unit)
	{
		Skill skill = skillRef.Skill;
		// Only the first effect chooses the icon, so the skill must have at least one effect.
		SkillEffect effect = skill.Effects[0];
		string iconName = "IconAttack";
		
		// The checks run in this order and the first match wins, e.g. a heal effect that also
		// reports IsMagicalEffect gets IconHeal. Anything that matches none of them keeps
		// IconAttack.
		if (effect is SkillEffectBless)
		{
			iconName = "IconBless";
		}
		else if (effect is SkillEffectCure)
		{
			iconName = "IconCure";
		}
		else if (effect is SkillEffectCurse)
		{
			iconName = "IconCurse";
		}
		else if (effect is SkillEffectInfection)
		{
			iconName = "IconPoison";
		}
		else if (effect is SkillEffectHeal)
		{
			iconName = "IconHeal";
		}
		else if (effect.IsMagicalEffect)
		{
			iconName = "IconMagicalAttack";
		}

		// The icon is loaded from the folder for the current resolution on every call. A name
		// missing from that folder leaves the texture null.
		_icon.texture = Resources.Load("Textures/Skills/" +
						ControlTower.Instance.ResolutionName + "/" + iconName) as Texture;
		_skillName.text = skill.Name;
		_desc.SetText(skill.Description);
		// Power uses index 0 and the given unit, so the same skill can show different power for
		// different units.
		_power.text = SkillHelper.GetSkillPower(skillRef.Skill, 0, unit).ToString();
		
		Range range = SkillHelper.GetSkillRange(skillRef, 0);
		// Printed as min - max, e.g. 1 - 3.
		_range.text = range.min + " - " + range.max;
		_effectRange.text = skill.SkillRange.ToString();
		_mana.text = skill.ConsumingMana.ToString();

		// Every Set clears the highlight, so the caller must select the row again after refilling
		// it.
		Select(false);
	}

	public void Enable(bool bEnabled)
	{
		gameObject.SetActive(bEnabled);
	}

	public void Select(bool bSelect)
	{
		_selection.enabled = bSelect;
	}
}
