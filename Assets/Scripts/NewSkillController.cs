/*
 * Fills the new-skill panel for a unit that has just levelled. Set goes through the unit's skill
 * list and takes the first skill whose level limit equals the unit's level. It shows that skill's
 * name, its description with the mana cost, and an icon chosen from its first effect, then returns
 * true. With no match it changes nothing and returns false.
 */
using UnityEngine;

public class NewSkillController : MonoBehaviour
{
	[SerializeField]
	private GUITexture _icon;
	[SerializeField]
	private GUIText _name;
	[SerializeField]
	private WordWrapController _desc;

	void Start()
	{
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		_desc.GUIText.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
	}
	
	// -----------------------------------------------
	
	public bool Set(UnitInfo unit)
	{
		foreach (DefSkilledChar.DefSkillRef skillRef in unit.DefSkilledChar.Skills)
		{
			if (skillRef.LevelLimit == unit.Level)
			{
				_name.text = skillRef.Skill.Name;
				_desc.SetText(skillRef.Skill.Description + " (AP " + skillRef.Skill.ConsumingMana + ")");
				
				// Order matters: the specific effect types are checked first, then any magical
				// effect gets the magical icon, and everything else keeps the attack icon.
				string iconName = "IconAttack";
				if (skillRef.Skill.Effects[0] is SkillEffectBless)
				{
					iconName = "IconBless";
				}
				else if (skillRef.Skill.Effects[0] is SkillEffectCure)
				{
					iconName = "IconCure";
				}
				else if (skillRef.Skill.Effects[0] is SkillEffectCurse)
				{
					iconName = "IconCurse";
				}
				else if (skillRef.Skill.Effects[0] is SkillEffectInfection)
				{
					iconName = "IconPoison";
				}
				else if (skillRef.Skill.Effects[0] is SkillEffectHeal)
				{
					iconName = "IconHeal";
				}
				else if (skillRef.Skill.Effects[0].IsMagicalEffect)
				{
					iconName = "IconMagicalAttack";
				}
				
				_icon.texture = Resources.Load("Textures/Skills/" + ControlTower.Instance.ResolutionName + "/" + iconName) as Texture;
				return true;
			}
		}
		
		return false;
	}
}
