/*
 * Fills one row of the all-skills list from a skill reference and the unit that uses it. Awake
 * caches the transform and Start assigns fonts from ControlTower. Set writes every text field and
 * then activates the row's game object, and Hide deactivates it.
 */
using UnityEngine;

public class AllSkillListElementController : MonoBehaviour
{
	[SerializeField]
	private GUIText _name;
	[SerializeField]
	private GUIText _power;
	[SerializeField]
	private GUIText _range;
	[SerializeField]
	private GUIText _effect;
	[SerializeField]
	private GUIText _ap;
	[SerializeField]
	private WordWrapController _desc;
	
	private Transform _transform;

	public Transform Transform
	{
		get { return _transform; }
	}

	public string Name
	{
		get { return _name.text; }
	}
	
	void Awake()
	{
		_transform = transform;
	}

	void Start()
	{
		_name.font = ControlTower.Instance.Fonts[3];
		_power.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_range.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_effect.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_ap.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		_desc.GUIText.font = ControlTower.Instance.Fonts[3];
	}

	public void Set(DefSkilledChar.DefSkillRef skillRef, UnitInfo unit)
	{
		Skill skill = skillRef.Skill;
		
		_name.text = skill.Name;
		_desc.SetText(skill.Description);
		// Power and range are both requested with index 0. Power also takes the unit passed in, so
		// the same skill can show different power for different units.
		_power.text = SkillHelper.GetSkillPower(skillRef.Skill, 0, unit).ToString();

		Range range = SkillHelper.GetSkillRange(skillRef, 0);
		// Printed as min and max joined by a dash, e.g. a range of 1 to 3 shows as 1 - 3.
		_range.text = range.min + " - " + range.max;
		_effect.text = skill.SkillRange.ToString();
		_ap.text = skill.ConsumingMana.ToString();
		
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
