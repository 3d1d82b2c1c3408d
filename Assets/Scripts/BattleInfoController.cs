/*
 * Runs the battle preview: two info boxes show each unit's portrait, HP and mana, and arrows show
 * the chosen skill's power and hit percentage, plus the defender's counter when one applies.
 * Show(true) fills the boxes and sets OnUpdate, the per-frame step that Update runs, to wait until
 * the boxes have appeared and then open the skill list. Skill changes from that list, SetSkill or
 * ChangeCounterState all go through ShowArrow. If an arrow is already on screen, ShowArrow hides
 * it and waits until both arrows are gone before redrawing. Show(false) reuses that wait to slide
 * the info boxes out.
 */
using UnityEngine;

public class BattleInfoController : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one returned by Instance.
	/// </summary>
	static BattleInfoController _instance;
	[SerializeField]
	BattleArrowController _arrow;
	[SerializeField]
	EachBattleInfoController _attacker;
	[SerializeField]
	EachBattleInfoController _defender;

	Skill _selectedSkill;
	UnitInfo _attackerInfo;
	UnitInfo _defenderInfo;
	int _range;
	bool _bSelectSkill;
	bool _bAutoDisappear;
	float _autoDisappearTime;

	bool _bCounter;
	bool _bEnableCounter;

	bool _bOver;
	/// <summary>
	/// Per-frame step run by Update; each step replaces or clears itself, so only one transition
	/// runs at a time.
	/// </summary>
	OnWhateverDelegate OnUpdate;
	OnWhateverDelegate OnSkillChanged;

	public static BattleInfoController Instance { get { return _instance; } }
	public Skill SelectedSkill { get { return _selectedSkill; } }
	public bool IsOver { get { return _bOver; } }
	public OnWhateverDelegate OnSkillChangedCallback { set { OnSkillChanged = value; } }

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if(OnUpdate != null)
			OnUpdate();

		// Once SetAutoDisappear has been called, the boxes close on the next unused released
		// touch, which is then marked used so other controls ignore it, or else at the two-second
		// deadline.
		if(_bAutoDisappear && !_bOver) {
			if(!TouchController.Instance.IsTouchUsed && TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded) {
				Show(false, null, null, 0, true, false);
				TouchController.Instance.IsTouchUsed = true;
			}
			else {
				if(Time.time >= _autoDisappearTime)
					Show(false, null, null, 0, true, false);
			}
		}
	}

	void SetBattleInfo(EachBattleInfoController infoBox, UnitInfo unit)
	{
		infoBox.SetPortrait(unit.DefChar.LargeFace);
		infoBox.Name.text = unit.DefChar.Name;
		if(unit.HP >= 1000)	{	// 피가 1000이상이면 ??? 표시.
			infoBox.HPText.text = "??? / ???";							
		}
		else {
			infoBox.HPText.text = unit.HP + " / " + unit.GetCurrentAbility(Ability.Kind.kHitPoint).ToString();
		}
		// The gauge still receives the real HP even when the text is masked.
		infoBox.HPGauge.SetImmediately(unit.HP, unit.GetCurrentAbility(Ability.Kind.kHitPoint));
		infoBox.ManaText.text = unit.Mana + " / " + unit.GetCurrentAbility(Ability.Kind.kMana).ToString();
		infoBox.ManaGauge.SetImmediately(unit.Mana, unit.GetCurrentAbility(Ability.Kind.kMana));		
	}

	/// <summary>
	/// bCounter is the caller's starting guess; while a skill is being chosen with counters
	/// enabled, the checks below may clear it, and if it survives, the defender's counter arrow is
	/// drawn too.
	/// </summary>
	void SetAttackerArrow(bool bCounter)
	{
		_arrow.Attacker.SkillName.text = _selectedSkill.Name;
		if(SkillHelper.IsPureAttackable(_selectedSkill)) {
			if (_selectedSkill.Effects[0].Kind == SkillEffect.Category.kLuckyAttack) {
				// A lucky attack shows half the defender's HP, at least 1, and ??? from 500 up: HP
				// 7 gives 3, HP 1 gives 0 raised to 1, HP 1200 gives ???.
				int lucky = _defenderInfo.HP / 2;
				lucky = lucky < 1 ? 1 : lucky;
				_arrow.Attacker.AttackPoint.text = lucky >=500 ? "???" : lucky.ToString();
			}
			else		// normal skill
				_arrow.Attacker.AttackPoint.text = SkillHelper.GetAttackPoint(_selectedSkill, _attackerInfo, _defenderInfo, 0).ToString();
		}
		else
			_arrow.Attacker.AttackPoint.text = SkillHelper.GetSkillPower(_selectedSkill, 0, _attackerInfo).ToString();

		// This uses the incoming bCounter, before the checks below may clear it.
		_arrow.Attacker.Percentage.text = SkillHelper.GetPercentage(_selectedSkill, _attackerInfo, _defenderInfo, _range, bCounter, _bEnableCounter) + "%";

		// with counter이 있는 경우는 스킬이 원거리 공격용일 때, 그 사거리가 1일 때이다.
		// 원거리 공격을 받을 수 없거나, 방어자의 원거리 공격 사거리가 1 이상이면 반대로 카운터도 불가능하다.
		if(_bSelectSkill && _bEnableCounter) {
			if(!SkillHelper.IsAttackable(_selectedSkill))
				bCounter = false;
			else if(SkillHelper.IsNoCounterSkill(_selectedSkill))
				bCounter = false;
			else if(_range > 1)
				bCounter = false;
			else if(_defenderInfo.DefSkilledChar.Skills[0].Skill.DisabledRange >= 1)		// mage건 warrior건 기본 skill은 스킬슬롯 0번
				bCounter = false;
		}

		if(bCounter) {
			// With a counter, the attacker arrow stays at its default position beside the defender
			// arrow; alone, it shifts by its configured Y offset.
			_arrow.Attacker.ChangeArrowPos(false);
			_arrow.Attacker.ChangeTexture(0);
			SetDefenderArrow();
			_arrow.Defender.Show(true);
		}
		else {
			_arrow.Attacker.ChangeArrowPos(true);
			_arrow.Attacker.ChangeTexture(SkillHelper.IsAttackable(_selectedSkill) ? 0 : 1);	// no_range.png
		}
		_arrow.Attacker.Show(true);
	}

	void SetDefenderArrow()
	{
		// The cast assumes the defender is a skilled character; the counter uses its slot-0 skill.
		DefSkilledChar defSkilledChar = _defenderInfo.DefChar as DefSkilledChar;		// 카운터는 캐릭터만!	
		_arrow.Defender.AttackPoint.text = SkillHelper.GetAttackPoint(defSkilledChar.Skills[0].Skill, _defenderInfo, _attackerInfo, 0).ToString();
		_arrow.Defender.Percentage.text = SkillHelper.GetCounterPercentage(defSkilledChar.Skills[0].Skill, _defenderInfo, _attackerInfo) + "%";
	}

	void OnSkillSelectionChanged()
	{
		// Looks up the list's selected name among the attacker's skills; if nothing matches,
		// nothing is redrawn and OnSkillChanged is not raised.
		_selectedSkill = null;
		DefSkilledChar defSkilledChar = _attackerInfo.DefChar as DefSkilledChar;
		foreach(DefSkilledChar.DefSkillRef skillRef in defSkilledChar.Skills)
			if(skillRef.Skill.Name == SkillListController.Instance.SelectedSkillName) {
				_selectedSkill = skillRef.Skill;
				break;
			}
		if(_selectedSkill == null) {
			Debug.Log("Could not find skill named " + SkillListController.Instance.SelectedSkillName + ".");
			return;
		}
		ShowArrow();

		if(OnSkillChanged != null)
			OnSkillChanged();
	}

	void ShowArrow()
	{
		// An arrow on screen must slide out first, and OnUpdateArrowDisappear calls ShowArrow
		// again once both arrows are gone. While a skill is being chosen the counter starts from
		// _bEnableCounter; otherwise it starts from the state set by ChangeCounterState.
		if(_arrow.Attacker.IsPresent) {
			HideArrow();
			OnUpdate = OnUpdateArrowDisappear;
		}
		else
			SetAttackerArrow(_bSelectSkill ? _bEnableCounter : _bCounter);
	}

	void HideArrow()
	{
		_arrow.Attacker.Show(false);
		_arrow.Defender.Show(false);
	}

	public void Show(bool bShow, UnitInfo attacker, UnitInfo defender, int range, bool bSelectSkill, bool bEnableCounter)
	{
		// Show(true) fills both boxes and stores the units; Show(false) clears them, closes the
		// skill list and marks the preview as over.
		if(bShow) {
			SetBattleInfo(_attacker, attacker);
			SetBattleInfo(_defender, defender);
			_attacker.Show(true);
			_defender.Show(true);
			_arrow.ClipperCam.gameObject.SetActive(true);

			_attackerInfo = attacker;
			_defenderInfo = defender;
			_range = range;
			_bAutoDisappear = false;
			_bCounter = false;
			_bEnableCounter = bEnableCounter;
			_bOver = false;

			OnUpdate = OnUpdateInfoBoxAppear;
		}
		else {
			HideArrow();
			_attackerInfo = null;
			_defenderInfo = null;
			_selectedSkill = null;
			SkillListController.Instance.CloseSkillWindow();
			_bOver = true;
			OnUpdate = OnUpdateArrowDisappear;
		}
		// Both branches clear the skill so a choice from an earlier preview is not redrawn; when
		// hiding, this makes OnUpdateArrowDisappear slide the boxes out instead of redrawing.
		_selectedSkill = null;
		_bSelectSkill = bSelectSkill;
	}

	public void SetSkill(Skill skill)
	{
		_selectedSkill = skill;
		ShowArrow();
	}

	public void ChangeCounterState(bool bCounter)
	{
		_bCounter = bCounter;
		ShowArrow();
	}

	public void SetAutoDisappear()
	{
		_bAutoDisappear = true;
		// Update closes the preview at this time unless a released touch closes it first.
		_autoDisappearTime = Time.time + 2f;
	}

	void OnUpdateInfoBoxAppear()
	{
		if(_bSelectSkill && _attacker.IsAppeared && _defender.IsAppeared) {
			// Units on opposite sides get attack skills; units on the same side get skills that
			// are not attacks.
			bool bAttackerPlayer = _attackerInfo as Player != null;
			bool bDefenderPlayer = _defenderInfo as Player != null;
			if(bAttackerPlayer != bDefenderPlayer)
				SkillListController.Instance.ShowAttackSkills(_attackerInfo, _defenderInfo, _range);
			else
				SkillListController.Instance.ShowBeneficialSkills(_attackerInfo, _range);
			// The callback is wired after the list is filled, and OnUpdate is cleared so this step
			// runs once.
			SkillListController.Instance.OnSelectionChangedCallback = OnSkillSelectionChanged;
			OnUpdate = null;
		}
	}

	void OnUpdateArrowDisappear()
	{
		if(!_arrow.Attacker.IsPresent && !_arrow.Defender.IsPresent) {
			OnUpdate = null;
			// A pending skill means a redraw was requested; with none, the preview is closing, so
			// the boxes and clipping camera go away.
			if(_selectedSkill != null)
				ShowArrow();
			else {
				_attacker.Show(false);
				_defender.Show(false);
				_arrow.ClipperCam.gameObject.SetActive(false);
				OnUpdate = OnUpdateInfoBoxDisappear;
			}
		}
	}

	void OnUpdateInfoBoxDisappear()
	{
		if(!_attacker.IsPresent && !_defender.IsPresent) {
			OnUpdate = null;
		}
	}
}
