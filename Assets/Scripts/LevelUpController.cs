/*
 * A sliding level-up panel. Show(unit) first asks the new-skill panel whether a skill is learned
 * at this level, then fills the description with that answer. The Enable override keeps the skill
 * panel active only when a skill was found.
 */
using UnityEngine;

public class LevelUpController : SlidingController
{
	private static LevelUpController _instance;
	
	[SerializeField]
	private LevelUpDescController _levelUpDesc;
	[SerializeField]
	private NewSkillController _newSkill;
	
	private bool _bNewSkill;
	
	public static LevelUpController Instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	protected override void Enable (bool bEnabled)
	{
		if (bEnabled)
		{
			gameObject.SetActive(true);
			
			// _newSkill 업데이트가 돌게
			_newSkill.gameObject.SetActive(_bNewSkill);
		}
		else
		{
			base.Enable(bEnabled);
		}
	}

	// -----------------------------------------------

	public void Show(UnitInfo unit)
	{
		if (unit == null) Show(false);
		else
		{
			_bNewSkill = _newSkill.Set(unit);
			_levelUpDesc.Set(unit, _bNewSkill);
			
			Show(true);
		}
	}
}
