/*
 * Drives one unit's turn in battle as a state machine: OnUpdate calls whichever step
 * OnUpdateInternal holds and reports the turn over once a step sets it to null. A skill goes
 * through camera focus, turning, rolling hit results, playing and showing points, and may repeat
 * for further effects or a combo. A counter by the target then follows the same shared steps, with
 * _onUpdateInternalTemp telling them which side acts. Startup must run before any turn, StartTurn
 * resets the per-turn tallies, and CompleteTurn settles mana, sequence value and experience.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitTurn {
	/// <summary>
	/// -1 means no field button pressed; the cancel and done callbacks set 0 and 1, and
	/// SetFieldButton resets it to -1.
	/// </summary>
	protected int _selectedFieldButtonIndex = -1;
	protected BattleField _field;
	protected List<Player> _players;
	protected List<Enemy> _enemies;
	protected UnitInfo _turnUnit;
	protected UnitInfo _skillTarget;
	protected List<UnitInfo> _skillTargets;
	protected Skill _selectedSkill;
	protected int _currentSkillEffect;
	/// <summary>
	/// The current step of the turn; null means the turn is finished.
	/// </summary>
	protected OnWhateverDelegate OnUpdateInternal;
	/// <summary>
	/// The play step (skill or counter) that the shared focus, turn and ready steps lead into;
	/// comparing against it tells those steps which side is acting.
	/// </summary>
	protected OnWhateverDelegate _onUpdateInternalTemp;
	protected bool _bCounter;
	/// <summary>
	/// When positive, the target may counter after the skill, and this amount is taken from the
	/// target's sequence value at turn end.
	/// </summary>
	protected int _counterTPConsumed;
	protected int _expGained;
	/// <summary>
	/// Starts as minus the unit's mana in StartTurn, so adding the final mana in CompleteTurn gives
	/// the net change.
	/// </summary>
	protected int _manaConsumed;
	/// <summary>
	/// 0 means no combo won yet, 1 a combo is pending, and 2 the combo is in use; the roll happens
	/// only while it is 0.
	/// </summary>
	protected int _comboCount;
	protected int _attackRange;
	/// <summary>
	/// The countering unit's facing before it turns toward the attacker, passed to the counter
	/// hit-chance calculation.
	/// </summary>
	protected DirDefs.CharDir _oldDir;
	protected int _turnCount;

	public int TurnCount { set { _turnCount = value; } }

	public UnitTurn(BattleField field, List<Player> players, List<Enemy> enemies) {
		_field = field;
		_players = players;
		_enemies = enemies;
	}

	/// <summary>
	/// Skill reaches must be found first, because FindSkillReaches clears the field before the
	/// movement reach is added on top.
	/// </summary>
	protected virtual void FindAllReaches(bool bPlayer) {
		int x = _turnUnit.PosX;
		int y = _turnUnit.PosY;

		FindSkillReaches(x, y);

		_field.FindMovableReach(x, y, _turnUnit.GetCurrentAbility(Ability.Kind.kMovement), bPlayer);		
	}

	protected virtual void FindSkillReaches(int x, int y) {
		_field.Clear();

		foreach (DefSkilledChar.DefSkillRef defSkillRef in _turnUnit.DefSkilledChar.Skills) {
			// Only skills that the unit's level has unlocked and its current mana can pay for add
			// reach.
			if (defSkillRef.LevelLimit <= _turnUnit.Level && defSkillRef.Skill.ConsumingMana <= _turnUnit.Mana) {
				if (SkillHelper.IsAttackable(defSkillRef.Skill)) {
					// Directional attacks reach in straight lines along all four axes up to their
					// distance; other attacks use the enabled and disabled range pair.
					SkillEffectDirAttack effect = defSkillRef.Skill.Effects[0] as SkillEffectDirAttack;
					if (effect == null) {
						_field.FindAttackableReach(x, y, defSkillRef.Skill.EnabledRange, defSkillRef.Skill.DisabledRange);
					} else {
						_field.FindAttackableReach(x, y, effect.Distance, DirDefs.CharDir.kNorth);
						_field.FindAttackableReach(x, y, effect.Distance, DirDefs.CharDir.kSouth);
						_field.FindAttackableReach(x, y, effect.Distance, DirDefs.CharDir.kEast);
						_field.FindAttackableReach(x, y, effect.Distance, DirDefs.CharDir.kWest);
					}
				} else {
					_field.FindBuffableReach(x, y, defSkillRef.Skill.EnabledRange, defSkillRef.Skill.DisabledRange);
				}
			}
		}
	}

	protected virtual void SetFieldButton(bool bDone, bool bCancel, bool bInfo, bool bMenu) {
		CancelButtonController.Instance.Show(bCancel, OnCancelButton);
		DoneButtonController.Instance.Show(bDone, OnDoneButton);
		InfoButtonController.Instance.Show(bInfo, OnInfoButton);
		MenuButtonController.Instance.Show(bMenu);
		_selectedFieldButtonIndex = -1;
	}

	/// <summary>
	/// Keeps the obstacle map in step with a move: frees the old cell and marks the new one for the
	/// unit's side.
	/// </summary>
	protected virtual void ChangePosition(int oldX, int oldY, int newX, int newY, bool bPlayer) {
		_field.SetObstacle(oldX, oldY, BattleField.ObstacleKind.kNone);
		_field.SetObstacle(newX, newY, bPlayer ? BattleField.ObstacleKind.kPlayer : BattleField.ObstacleKind.kEnemy);
	}

	/// <summary>
	/// Settles a target's outcome before any animation: the evasion roll, the critical roll, and
	/// the damage or effect strength, which are stored on the target as Stimulation.
	/// </summary>
	protected virtual void ReadyForFight(Skill skill, UnitInfo user, UnitInfo target, bool bCounter) {
		target.ClearBattleInfo();
		if (SkillHelper.IsAttackable(skill)) {
			int percentage = 0;
			if (bCounter) {
				percentage = SkillHelper.GetCounterPercentage(skill, user, target, DirDefs.CharDir.kLength, _oldDir);
			} else {
				int x1 = user.PosX;
				int y1 = user.PosY;
				int x2 = target.PosX;
				int y2 = target.PosY;
				int facingBonus = 0;
				// facingBonus is 1 only when the units are orthogonally adjacent, such as user
				// (3,4) and target (4,4); diagonal or farther gives 0.
				if ((x1 == x2 - 1 && y1 == y2) || (x1 == x2 + 1 && y1 == y2) || (x1 == x2 && y1 == y2 - 1) || (x1 == x2 && y1 == y2 + 1)) {
					facingBonus = 1;
				}
			
				percentage = SkillHelper.GetPercentage(skill, user, target, facingBonus, _counterTPConsumed > 0, _bCounter);
			}

			// The target evades when a 0 to 99 roll reaches the hit percentage, so a percentage of
			// 70 hits on rolls 0 to 69.
			target.IsEvaded = Random.Range(0, 100) >= percentage;
			if (!target.IsEvaded) {
				if (SkillHelper.IsPureAttackable(skill)) {
					target.DoesHitCritical = Random.Range(0, 100) < user.GetCurrentAbility(Ability.Kind.kCritical);
					if (skill.Effects[0].Kind == SkillEffect.Category.kLuckyAttack) {
						// A lucky attack takes half the target's current HP but at least 1: HP 9
						// gives 4, and HP 1 gives 0 raised to 1.
						int stimu = target.HP / 2;
						stimu = stimu < 1 ? 1 : stimu;
						target.SetPureStimulation(stimu);
					} else if (target.DoesHitCritical) {
						// A critical multiplies the normal attack points by a random factor from
						// 1.3 to 1.5, truncated to an integer.
						target.SetPureStimulation((int)(SkillHelper.GetAttackPoint(skill, user, target, _currentSkillEffect) * Random.Range(1.3f, 1.5f)));
					} else {
						target.Stimulation = SkillHelper.GetAttackPoint(skill, user, target, _currentSkillEffect);
					}

					// The combo roll is only for the acting unit, once per turn, and only with a
					// single-effect skill that is not an attack with push.
					if (user == _turnUnit && _comboCount == 0 && skill.Effects.Length == 1 && skill.Effects[0].Kind != SkillEffect.Category.kAttackWithPush) {
						_comboCount = Random.Range(0, 100) < user.GetCurrentAbility(Ability.Kind.kCombo) ? 1 : 0;
					}
				} else {
					target.SetPureStimulation(SkillHelper.GetSkillPower(skill, _currentSkillEffect, user));
				}
			}
		} else if (skill.Effects[0].Kind == SkillEffect.Category.kCure) {
			// Cure only needs a positive Stimulation so that the play step goes on to clear
			// effects.
			target.SetPureStimulation(1);
		} else {
			target.SetPureStimulation(SkillHelper.GetSkillPower(skill, _currentSkillEffect, user));
		}
	}

	protected virtual void CompleteTurn(bool bWait) {
		if (bWait) {
			// Waiting quarters the sequence value and restores 40% of the mana ability, recording
			// the mana actually gained.
			_turnUnit.SequenceValue /= 4;

			int oldMana = _turnUnit.Mana;

			_turnUnit.ChangeMana((int)(_turnUnit.GetCurrentAbility(Ability.Kind.kMana) * 0.4F));

			_manaConsumed = _turnUnit.Mana - oldMana;
		} else {
			// _manaConsumed becomes the net mana change; if it is 0, 20% of the mana ability is
			// restored instead, e.g. ability 50 adds up to 10.
			_manaConsumed += _turnUnit.Mana;
			if (_manaConsumed == 0) {
				int oldMana = _turnUnit.Mana;
			
				_turnUnit.ChangeMana((int)(_turnUnit.GetCurrentAbility(Ability.Kind.kMana) * 0.2F));

				_manaConsumed = _turnUnit.Mana - oldMana;
			}

			// Every turn that does not wait costs 100 sequence.
			_turnUnit.SequenceValue -= 100;
		}

		if (_counterTPConsumed > 0) {
			_skillTarget.SequenceValue -= _counterTPConsumed;
		}
		_selectedSkill = null;
		_skillTarget = null;
		_skillTargets.Clear();
		// With no step left, the OnUpdate call in progress returns true and the turn ends.
		OnUpdateInternal = null;

		Player player = _turnUnit as Player;
		if (player != null) {
			// A player's result shows when it gained exp or its mana changed; for other units, it
			// shows only the exp when _bCounter is set.
			if (_expGained > 0 || _manaConsumed != 0) {
				ResultController.Instance.Show(_expGained, _manaConsumed);
			}
		} else if (_bCounter) {
			if (_expGained > 0) {
				ResultController.Instance.Show(_expGained, 0);
			}
		}

		_turnUnit.BackupStatus();
	}

	/// <summary>
	/// Shows the movable cells from the unit's current position and hands control to
	/// OnUpdateMoveAfterAttack.
	/// </summary>
	protected virtual void PrepareMovingAfterAttack() {
		_field.Clear();
		_field.FindMovableReach(_turnUnit.PosX, _turnUnit.PosY, _turnUnit.GetCurrentAbility(Ability.Kind.kMovement), _turnUnit as Player != null);
		_field.CreateMesh(BattleField.Reach.kMovable);
		OnUpdateInternal = OnUpdateMoveAfterAttack;
	}

	/// <summary>
	/// Must run before any turn, since CompleteTurn clears _skillTargets.
	/// </summary>
	public virtual bool Startup() {
		_skillTargets = new List<UnitInfo>();
		if (_skillTargets == null) {
			Debug.Log("Failed: _skillTargets = new List<UnitInfo>()");
			return false;
		}
		return true;
	}

	public virtual void OnDestroy() {
		_field = null;
		_players = null;
		_enemies = null;
	}

	public virtual void StartTurn(UnitInfo unitInfo) {
		_turnUnit = unitInfo;
		_bCounter = false;
		_counterTPConsumed = 0;
		_expGained = 0;
		_manaConsumed = -unitInfo.Mana;
		_comboCount = 0;
	}

	/// <summary>
	/// Returns true once no step remains, including when the step run in this call ends the turn.
	/// </summary>
	public virtual bool OnUpdate() {
		if (OnUpdateInternal != null) {
			OnUpdateInternal();
		}

		return OnUpdateInternal == null;
	}

	protected virtual void OnCancelButton() {
		_selectedFieldButtonIndex = 0;
	}

	protected virtual void OnDoneButton() {
		_selectedFieldButtonIndex = 1;
	}

	protected virtual void OnInfoButton() {
	}

	private void AddExp(Player player, int exp) {
		// Negative amounts are raised to 0 before they reach the player or the tally.
		exp = Mathf.Max(0, exp);
		player.AddExp(exp);
		_expGained += exp;
	}

	/// <summary>
	/// Only enemies give exp. A kill awards all exp the enemy has left; otherwise the award is half
	/// the base exp scaled by the share of max HP removed, at least 1. For example, base 100 and 30
	/// damage against 120 max HP gives 50*30/120 = 12. The award is taken from the enemy's pool
	/// before the level adjustment.
	/// </summary>
	private void CalcExp(Player p, Enemy e, int oldHP) {
		if (e != null) {
			int damage = oldHP - e.HP;
			int exp;
			if (e.HP == 0) {
				exp = e.LeftExp;
			} else {
				exp = Mathf.Max(1, e.DefEnemy.Exp / 2 * damage / e.DefEnemy.Ability[Ability.Kind.kHitPoint]);
			}
			e.LeftExp -= exp;
			int levelDiff = e.Level - p.Level;
			// Each level the enemy is above the player adds 50%: 12 exp at +2 levels becomes 24.
			if (levelDiff >= 1) {
				exp = (int)(exp + exp * (0.5F * levelDiff));
			} else if (levelDiff <= -1) {
				// Each level below multiplies by 0.6 but not under a floor of a tenth of base exp,
				// capped at the unadjusted exp: 12 exp at -2 levels with base 100 gives 7.2, under
				// the floor 10, so 10.
				int minExp = e.DefEnemy.Exp / 10;
				minExp = minExp > exp ? exp : minExp;
				int count = -levelDiff;
				float ret = exp;
				for (int i = 0; i < count; i++) {
					ret *= 0.6F;
					if ((int)ret < minExp) {
						ret = minExp;
						break;
					}
				}
				exp = (int)ret;
			}

			AddExp(p, exp);
		}
	}

	protected virtual void OnUpdateChangeDir() {
		// On the counter path, saves the counterer's facing before it turns, for the counter hit
		// chance.
		if (_onUpdateInternalTemp == OnUpdatePlayCounter) {
			_oldDir = _skillTarget.ArmedVehicleController.CurrentDir;
		}
		// During the skill the acting unit turns to face the target; during a counter the
		// countering unit turns to face the acting one.
		UnitInfo facedUnit = _onUpdateInternalTemp == OnUpdatePlaySkill ? _skillTarget : _turnUnit;
		UnitInfo turningUnit = _onUpdateInternalTemp == OnUpdatePlaySkill ? _turnUnit : _skillTarget;
		int x = 0;
		int y = 0;
		// Only the skill path measures the offset; on the counter path x and y stay 0, so an axis
		// turn happens only when the units share a row or column.
		if (_onUpdateInternalTemp == OnUpdatePlaySkill) {
			x = Mathf.Abs(turningUnit.PosX - facedUnit.PosX);
			y = Mathf.Abs(turningUnit.PosY - facedUnit.PosY);
		}
		// A larger vertical gap picks north or south and a larger horizontal gap east or west; a
		// tie such as offset (2,2) takes the vertical branch.
		if (facedUnit.PosX == turningUnit.PosX || ((x != 0 || y != 0) && y >= x)) {
			if (facedUnit.PosY > turningUnit.PosY) {
				turningUnit.ArmedVehicleController.ChangeDir(DirDefs.CharDir.kNorth);
			} else if (facedUnit.PosY < turningUnit.PosY) {
				turningUnit.ArmedVehicleController.ChangeDir(DirDefs.CharDir.kSouth);
			}
		} else if (facedUnit.PosY == turningUnit.PosY || ((x != 0 || y != 0) && x >= y)) {
			if (facedUnit.PosX > turningUnit.PosX) {
				turningUnit.ArmedVehicleController.ChangeDir(DirDefs.CharDir.kEast);
			} else if (facedUnit.PosX < turningUnit.PosX) {
				turningUnit.ArmedVehicleController.ChangeDir(DirDefs.CharDir.kWest);
			}
		}
		// After the axis turn, also turns toward the faced unit's world position.
		turningUnit.ArmedVehicleController.ChangeDir(facedUnit.ArmedVehicleController.Transform.position);
		OnUpdateInternal = OnUpdateCheckDir;
	}

	protected virtual void OnUpdateFocusing() {
		if (!CameraController.Instance.IsTargetChanging) {
			OnUpdateInternal = OnUpdateChangeDir;
		}
	}

	protected virtual void OnUpdateCheckDir() {
		// Mana is paid here, after turning and before hit results, and only on the skill path.
		if (!_turnUnit.ArmedVehicleController.IsRotating) {
			if (_onUpdateInternalTemp == OnUpdatePlaySkill) {
				SkillHelper.ShowMagicCircleIfPossible(_selectedSkill, _turnUnit);
				_turnUnit.ChangeMana(-_selectedSkill.ConsumingMana);
			}
			OnUpdateInternal = OnUpdateReadyForFight;
		}
	}

	protected virtual void OnUpdateReadyForFight() {
		// The skill path rolls results for every target; the counter path uses the countering
		// unit's first skill against the acting unit.
		if (_onUpdateInternalTemp == OnUpdatePlaySkill) {
			foreach (UnitInfo info in _skillTargets) {
				ReadyForFight(_selectedSkill, _turnUnit, info, false);
			}
		} else {
			ReadyForFight(_skillTarget.DefSkilledChar.Skills[0].Skill, _skillTarget, _turnUnit, true);
		}
		OnUpdateInternal = _onUpdateInternalTemp;
	}

	protected virtual void OnUpdatePlaySkill() {
		// Play is polled each frame, and results are applied only once it returns true.
		if (_selectedSkill.Play(_turnUnit, _skillTargets, _currentSkillEffect, _field)) {
			Player player = _turnUnit as Player;
			bool hasExecuted = false;
			int sum = 0;

			PointGroupController.Instance.Clear();
			foreach (UnitInfo info in _skillTargets) {
				// Only targets with a positive Stimulation are affected or counted for exp.
				if (info.Stimulation > 0) {
					if (SkillHelper.IsPureAttackable(_selectedSkill, _currentSkillEffect)) {
						int oldHP = info.HP;
						SkillHelper.AddPoint(_selectedSkill, info, _currentSkillEffect);

						info.ChangeHP(-info.Stimulation);

						SkillEffectAttackWithSuction attackSuction = _selectedSkill.Effects[_currentSkillEffect] as SkillEffectAttackWithSuction;
						if (attackSuction != null) {
							// Suction heals the user by Ratio percent of each hit: 40 damage at
							// ratio 25 gives 10.
							sum += info.Stimulation * attackSuction.Ratio / 100;
						}

						// Damage exp is counted only on the first effect, so later effects of the
						// same skill add none.
						if (_currentSkillEffect == 0 && player != null) {
							Enemy enemy = info as Enemy;
							CalcExp(player, enemy, oldHP);
						}
					} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kHeal) {
						info.ChangeHP(info.Stimulation);
						SkillHelper.AddPoint(_selectedSkill, info, _currentSkillEffect);
					} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kBless) {
						SkillEffectBless bless = _selectedSkill.Effects[_currentSkillEffect] as SkillEffectBless;
						info.SetBlessing(bless.EffectAbility, info.Stimulation, bless.Duration);
					} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kCure) {
						info.ClearAllMagicalEffects(true);
					} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kCurse) {
						SkillEffectCurse curse = _selectedSkill.Effects[_currentSkillEffect] as SkillEffectCurse;
						info.SetCursing(curse.EffectAbility, info.Stimulation, curse.Duration);
					} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kInfection) {
						SkillEffectInfection infection = _selectedSkill.Effects[_currentSkillEffect] as SkillEffectInfection;
						info.SetInfection(info.Stimulation, infection.Duration);
					}
					hasExecuted = true;
				}
			}

			if (player != null && hasExecuted) {
				if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kBless 
				    || _selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kCurse
					) {
					// Bless or curse gives 15 exp for one target, or 8 per target for several,
					// capped at 25: 3 targets give 24, 4 give 25.
					int exp = 15;
					if (_skillTargets.Count > 1) {
						exp = _skillTargets.Count * 8;
						exp = exp > 25 ? 25 : exp;
					}
					player.AddExp(exp);
					_expGained += exp;
				} else if (_selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kHeal
				    || _selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kCure
					|| _selectedSkill.Effects[_currentSkillEffect].Kind == SkillEffect.Category.kInfection) {
					// Heal, cure or infection gives 10 for one target, or 5 per target for
					// several, capped at 20.
					int exp = 10;
					if (_skillTargets.Count > 1) {
						exp = _skillTargets.Count * 5;
						exp = exp > 20 ? 20 : exp;
					}
					player.AddExp(exp);
					_expGained += exp;
				}
			}

			if (sum > 0) {
				_turnUnit.ChangeHP(sum);
				Vector3 pos = _turnUnit.ArmedVehicleController.Transform.position;
				// The suction heal shows as a point just above the user's lift height.
				PointGroupController.Instance.AddPoint(pos.x, pos.y + _turnUnit.ArmedVehicleController.UnitInfoController.Lift + 0.1F, pos.z, sum, 0);
			}

			OnUpdateInternal = OnUpdatePresentEnemyPoint;
		}
	}

	protected virtual void OnUpdatePresentEnemyPoint() {
		// Waits until the point popups have finished and the miss count is zero.
		if (!PointGroupController.Instance.IsActivated && SceneResourceCon.Instance.MissCount == 0) {
			// The next effect follows only while effects remain, _skillTarget did not evade, and a
			// roll falls under that effect's probability.
			if (_currentSkillEffect < _selectedSkill.Effects.Length - 1 && !_skillTarget.IsEvaded
				&& Random.Range(0, 100) < _selectedSkill.Effects[_currentSkillEffect + 1].Probability) {
				_currentSkillEffect ++;
				OnUpdateInternal = OnUpdateReadyForFight;
			} else {
				bool bComboing = false;

				// A surviving target with a pending combo replays the skill once: the combo effect
				// appears, the skill is readied, the camera re-centres, and control returns to the
				// ready step.
				if (_skillTarget.HP > 0 && _comboCount == 1) {
					Vector3 pos = _turnUnit.ArmedVehicleController.Transform.position;
					pos.y += _turnUnit.ArmedVehicleController.UnitInfoController.Lift * 0.5F;
					Object.Instantiate(SceneResourceCon.Instance.ComboPrefab, pos, Quaternion.identity);
					_comboCount = 2;
					_selectedSkill.Ready();

					CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
					OnUpdateInternal = OnUpdatePrepareCombo;
					bComboing = true;
				} else if (_selectedSkill.Effects[0].Kind == SkillEffect.Category.kAttackAndMove) {
					PrepareMovingAfterAttack();
				} else if (_skillTarget.HP == 0 || _counterTPConsumed == 0) {
					CompleteTurn(false);
				} else {
					// A counter happens only if the acting unit lies within a reach of 1 around
					// the target.
					_field.Clear();
					_field.FindAttackableReach(_skillTarget.PosX, _skillTarget.PosY, 1, 0);
					if (_field.IsAttackable(_turnUnit.PosX, _turnUnit.PosY)) {
						// The counter reuses the shared focus, turn and ready steps, with
						// _onUpdateInternalTemp set to the counter play.
						_skillTarget.DefSkilledChar.Skills[0].Skill.Ready();
						_skillTargets.Clear();
						_skillTargets.Add(_turnUnit);
						_currentSkillEffect = 0;

						CameraController.Instance.TargetPos = _skillTarget.ArmedVehicleController.Transform.position;
						OnUpdateInternal = OnUpdateFocusing;
						_onUpdateInternalTemp = OnUpdatePlayCounter;
					} else {
						CompleteTurn(false);
					}
				}

				if (!bComboing) {
					_turnUnit.ArmedVehicleController.ChangeDir(_turnUnit.ArmedVehicleController.CurrentDir);
				}
			}
		}
	}

	protected virtual void OnUpdatePrepareCombo() {
		if (!CameraController.Instance.IsTargetChanging) {
			OnUpdateInternal = OnUpdateReadyForFight;
		}
	}

	protected virtual void OnUpdatePlayCounter() {
		if (_skillTarget.DefSkilledChar.Skills[0].Skill.Play(_skillTarget, _skillTargets, _currentSkillEffect, _field)) {
			Player player = _skillTarget as Player;

			PointGroupController.Instance.Clear();
			if (_turnUnit.Stimulation > 0) {
				int oldHP = _turnUnit.HP;
				SkillHelper.AddPoint(_skillTarget.DefSkilledChar.Skills[0].Skill, _turnUnit, _currentSkillEffect);

				_turnUnit.ChangeHP(-_turnUnit.Stimulation);

				// Exp goes to the countering unit only if it is a Player and the acting unit is an
				// Enemy, and only for the first effect.
				if (_currentSkillEffect == 0 && player != null) {
					Enemy enemy = _turnUnit as Enemy;
					CalcExp(player, enemy, oldHP);
				}
			}

			OnUpdateInternal = OnUpdatePresentPlayerPoint;
		}
	}

	protected virtual void OnUpdatePresentPlayerPoint() {
		if (!PointGroupController.Instance.IsActivated && SceneResourceCon.Instance.MissCount == 0) {
			// Each further counter effect plays in order with no probability roll, then the turn
			// completes.
			if (_currentSkillEffect < _skillTarget.DefSkilledChar.Skills[0].Skill.Effects.Length - 1) {
				_currentSkillEffect ++;
				OnUpdateInternal = OnUpdatePlayCounter;
			} else {
				CompleteTurn(false);
			}
		}
	}

	protected virtual void OnUpdateMoveAfterAttack() {
	}
}
