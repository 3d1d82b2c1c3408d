/*
 * Runs the player-controlled side of one unit's turn as a state machine: each OnUpdate* method is
 * a state, and the active one is swapped into OnUpdateInternal. OnUpdate runs every frame to
 * handle pinch zoom, drag panning and taps, turning a tap into a grid cell that is routed to
 * CheckMovable or CheckAbleToUseSkill depending on the current state. The flow goes from ready and
 * start to picking a move cell, walking the path, picking a skill target, confirming the skill
 * (single or mass), and then focusing and playing the skill. _selectedFieldButtonIndex carries the
 * pressed field button (0 cancel, 1 wait or back), and _onUpdateInternalTemp remembers which touch
 * state led into a confirmation so cancel can return there. Tutorial branches block or script some
 * of these steps using ImmortalCon.TutorialStep.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
//	class PlayerTurn
public class PlayerTurn : UnitTurn
{
	/////////////////////////////////////////////
	//	Constructor
	public PlayerTurn(BattleField field, GameObject arrow, List<Player> players, List<Enemy> enemies)
		: base (field, players, enemies)
	{
		_destArrow = arrow;
	}
	
	
	/////////////////////////////////////////////
	//  Overridden functions
	protected override void FindAllReaches(bool bPlayer)
	{
		// The base call fills the reach data first; the four movable meshes are then built from
		// it.
		base.FindAllReaches(bPlayer);
		
		_field.CreateMesh(BattleField.Reach.kMovable);
		_field.CreateMesh(BattleField.Reach.kMovableAttackable);
		_field.CreateMesh(BattleField.Reach.kMovableBuffable);
		_field.CreateMesh(BattleField.Reach.kMovableAttackableBuffable);
	}
	protected override void FindSkillReaches(int x, int y)
	{
		// Same pattern as FindAllReaches, but only the attack and buff meshes around the given
		// cell are built.
		base.FindSkillReaches(x, y);
		
		_field.CreateMesh(BattleField.Reach.kAttackable);
		_field.CreateMesh(BattleField.Reach.kBuffable);
		_field.CreateMesh(BattleField.Reach.kAttackableBuffable);
	}
	protected override void CompleteTurn(bool bWait)
	{
		// The present mark, field buttons and range meshes are cleared before the base completes
		// the turn.
		_turnUnit.ArmedVehicleController.UnitInfoController.SetPresentMark(0, false);
		SetFieldButton(false, false, false, false);
		_field.DestroyAbleMeshes();
		
		base.CompleteTurn(bWait);
	}
	
	protected override void OnInfoButton()
	{
		// Saves the current state so the back button in OnUpdateInfoMode can rebuild it.
		_backupForInfoMode = OnUpdateInternal;
		
		UnitStatusController.Instance.OnQuitButtonCallback = OnUnitStatusQuit;
		SetFieldButton(true, false, false, false);
		_field.FindCharForInfo();
		
		OnUpdateInternal = OnUpdateInfoMode;
	}
	
	protected override void PrepareMovingAfterAttack()
	{
		// Buttons are set before the base prepares the move-after-attack phase.
		SetFieldButton(true, false, true, false);
		
		base.PrepareMovingAfterAttack();
	}
	
	public override void StartTurn(UnitInfo unitInfo)
	{
		base.StartTurn(unitInfo);
		
		// The turn always begins in OnUpdateReady, which runs once and then moves to
		// OnUpdateStart.
		OnUpdateInternal = OnUpdateReady;			// 일단 PlayerTurn에서 처리한다.
	}
	
	public override bool OnUpdate()
	{
		_field.DrawRangeMesh();
		
		// While a tutorial advice box is shown, all touch input is skipped and only the current
		// state runs.
		if (Application.loadedLevelName == "TutorialGame" && AdviceBoxController.Instance.IsPresent)
		{
			return base.OnUpdate();
		}
		if (TouchController.Instance.IsTouchUsed == false && UnitStatusController.Instance.IsActivated == false && MenuController.Instance.IsPresent == false && OptionController.Instance.IsPresent == false)
		{
			TouchInfo	mainTouch = TouchController.Instance.MainTouch;
			TouchInfo	subTouch  = TouchController.Instance.SubTouch;
			// Two fingers with either one moving is treated as a pinch; otherwise only the main
			// touch is used for pan or tap.
			if (subTouch.bTouched && (mainTouch.bMoved || subTouch.bMoved))
			{
				float	lastSqrMagnitude    = (mainTouch.lastPos    - subTouch.lastPos   ).sqrMagnitude;
				float	currentSqrMagnitude = (mainTouch.currentPos - subTouch.currentPos).sqrMagnitude;
				
				// Squared distances are compared with a 3% margin to ignore jitter. Example: last
				// 10000 (100 px), current 9000, and 9000*1.03 = 9270 < 10000, so the fingers
				// closed in and the camera moves 0.5 farther out.
				if (lastSqrMagnitude > currentSqrMagnitude * 1.03f)
				{
					CameraController.Instance.TargetDistance = CameraController.Instance.TargetDistance + 0.5f;
				}
				else if (lastSqrMagnitude * 1.03f < currentSqrMagnitude)
				{
					CameraController.Instance.TargetDistance = CameraController.Instance.TargetDistance - 0.5f;
				}
			}
			else
			{
				// With no pinch, the target distance is pinned to the current one so any zoom
				// stops.
				CameraController.Instance.TargetDistance = CameraController.Instance.Distance;		// 거리 유지
				
				if (mainTouch.kind == TouchInfo.TouchKind.kMoved)
				{
					// Panning is blocked while a skill is being confirmed or while the camera
					// follows a target.
					if (OnUpdateInternal != OnUpdateConfirmSkill && CameraController.Instance.IsTargeting == false)
					{
						// Screen x maps to world x and screen y to world z, scaled by 0.001 per
						// distance unit and rotated by the camera yaw. Example: distance 10 and a
						// 50 px drag gives 0.5 world units. The position is subtracted so the map
						// follows the finger.
						Vector3	delta = mainTouch.currentPos - mainTouch.lastPos;
						delta.x *= CameraController.Instance.Distance * 0.001f;
						delta.z = delta.y * CameraController.Instance.Distance * 0.001f;
						delta.y = 0.0f;
						CameraController.Instance.TargetPos -= Quaternion.Euler(0, CameraController.Instance.YRotation, 0) * delta;
					}
				}
				else if (mainTouch.kind == TouchInfo.TouchKind.kEnded)
				{
					if (OnUpdateInternal == OnUpdateTouchPosition || OnUpdateInternal == OnUpdateTouchSkillPosition || OnUpdateInternal == OnUpdateMoveAfterAttack)
					{
						// 화면의 유닛을 클릭하면 이동상황 확인 및 이동 진행
						if (mainTouch.bMoved == false)
						{
							Ray			ray = Camera.main.ScreenPointToRay(mainTouch.currentPos);
							RaycastHit	hitInfo;
							if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, MapController.Instance.LayerMask))
							{
								// The hit point is truncated to a cell index, so 3.7 becomes cell
								// 3.
								int		x = (int)hitInfo.point.x;
								int		y = (int)hitInfo.point.z;
								
								if (OnUpdateInternal == OnUpdateTouchPosition)
								{
									// In the first touch state a movable cell wins; if the cell is
									// not movable, it is tried as a skill target instead.
									if (CheckMovable(x, y) == false)
									{
										CheckAbleToUseSkill(x, y);
									}
									// Records which state the tap came from so a later cancel or
									// move end can return to it.
									_onUpdateInternalTemp = OnUpdateTouchPosition;
								}
								else if (OnUpdateInternal == OnUpdateTouchSkillPosition)
								{
									CheckAbleToUseSkill(x, y);
									_onUpdateInternalTemp = OnUpdateTouchSkillPosition;
								}
								else if (OnUpdateInternal == OnUpdateMoveAfterAttack)
								{
									CheckMovable(x, y);
									_onUpdateInternalTemp = OnUpdateMoveAfterAttack;
								}
							}
						}
					}
				}
			}
		}
		
		return base.OnUpdate();
	}
	
	private void BackToOrigin(bool bRemakeMesh)		// 다시 원래 위치로 돌아가야 한다. bRemakeMesh는 원래 위치에서 다시 mesh를 만들어야 할지 설정
	{
		// Moves the unit's board position back to the saved origin, then snaps the model there
		// with its saved facing.
		ChangePosition(_turnUnit.PosX, _turnUnit.PosY, _originPos.x, _originPos.y, true);
		_turnUnit.ArmedVehicleController.AniController.SetAnimation("CBIdle");
		_turnUnit.ArmedVehicleController.SetImmediately(_originPos.x, _originPos.y, _originDir);
		CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
		
		// Same button layout as ReadyForTouchPosition.
		SetFieldButton(true, false, true, true);
		if (bRemakeMesh)
		{
			// Pass true when skill meshes are on screen and the movement reach must be rebuilt
			// around the origin.
			FindAllReaches(true);
		}
	}
	/// <summary>
	/// Must run before ChangePosition in CheckMovable, because _originPos is used as the source
	/// cell of that move.
	/// </summary>
	private void SaveOrigin()
	{
		_originPos = new Position(_turnUnit.PosX, _turnUnit.PosY);
		_originDir = _turnUnit.ArmedVehicleController.CurrentDir;
	}
	private void ShowDestArrow(bool bShow, int x, int y)
	{
		_destArrow.SetActive(bShow);
		if (bShow)
		{
			// The arrow sits at the cell centre (+0.5) and takes its height from the terrain.
			Vector3	pos = new Vector3(x + 0.5f, 0, y + 0.5f);
			pos.y = MapController.Instance.SampleHeight(pos);
			_destArrow.transform.position = pos;
		}
	}
	
	/// <summary>
	/// Returns true only if this call put the turn into OnUpdateMove. The target must be in movable
	/// reach and FindPath must succeed, which also sets up the path walked by OnUpdateMove.
	/// </summary>
	private bool CheckMovable(int x, int y)
	{
		// 터치한 곳이 갈 수 있는 곳인지 그리고 길이 있는지 판단한다.
		if (_field.IsMovable(x, y) && _field.FindPath(_turnUnit.PosX, _turnUnit.PosY, x, y))
		{
			if (Application.loadedLevelName == "TutorialGame")
			{
				// 튜토리얼에서는 이동을 못하게 한다.
				if (ImmortalCon.TutorialStep == 2)
				{
					// At tutorial step 2, the only accepted destination is the cell one step east
					// of the first enemy; any other tap shows a dialog.
					if (x == _enemies[0].PosX + 1 && y == _enemies[0].PosY)
					{
						SaveOrigin();
						ChangePosition(_originPos.x, _originPos.y, x, y, true);
						CameraController.Instance.TargetTransform = _turnUnit.ArmedVehicleController.Transform;
						ShowDestArrow(true, x, y);
						
						SetFieldButton(false, true, false, false);
						OnUpdateInternal = OnUpdateMove;
					}
					else
					{
						TGSManager.Instance.ShowDialog(1);
					}
				}
				else
				{
					SaveOrigin();
					ChangePosition(_originPos.x, _originPos.y, x, y, true);
					CameraController.Instance.TargetTransform = _turnUnit.ArmedVehicleController.Transform;
					ShowDestArrow(true, x, y);
					
					SetFieldButton(false, true, false, false);
					OnUpdateInternal = OnUpdateMove;
				}
			}
			else
			{
				SaveOrigin();
				ChangePosition(_originPos.x, _originPos.y, x, y, true);
				CameraController.Instance.TargetTransform = _turnUnit.ArmedVehicleController.Transform;
				ShowDestArrow(true, x, y);
				
				SetFieldButton(false, true, false, false);
				OnUpdateInternal = OnUpdateMove;
			}
		}
		
		return OnUpdateInternal == OnUpdateMove;
	}
	
	/// <summary>
	/// Attack targets are checked before buff targets, and the first unit found on the cell is
	/// used. If no unit matches, nothing changes.
	/// </summary>
	private void CheckAbleToUseSkill(int x, int y)
	{
		// 터치한 곳이 공격가능 혹은 치유 가능한 곳인지 판단한다.
		if (_field.IsAttackable(x, y))
		{
			// attackable
			foreach (Enemy enemy in _enemies)
			{
				if (enemy.PosX == x && enemy.PosY == y)
				{
					// The tutorial moves from step 3 to 4 when an enemy is first chosen.
					if (Application.loadedLevelName == "TutorialGame" && ImmortalCon.TutorialStep == 3)
					{
						TGSManager.Instance.ShowDialog(4);
						ImmortalCon.TutorialStep = 4;
					}
					
					// _skillTarget must be set before CheckEnemyCounter, which reads it for the
					// type and range checks.
					_skillTarget = enemy;
					CheckEnemyCounter(enemy);
					BattleInfoController.Instance.Show(true, _turnUnit, enemy, _field.GetAttackRange(x, y), true, _bCounter);
					BattleInfoController.Instance.OnSkillChangedCallback = OnSkillChanged;
					
					SetFieldButton(false, true, false, false);
					_skillTarget = enemy;
					OnUpdateInternal = OnUpdateConfirmSkill;
					
					return;
				}
			}
		}
		if (_field.IsBuffable(x, y))
		{
			// buffable
			foreach (Player player in _players)
			{
				if (player.PosX == x && player.PosY == y)
				{
					BattleInfoController.Instance.Show(true, _turnUnit, player, _field.GetBuffRange(x, y), true, false);
					BattleInfoController.Instance.OnSkillChangedCallback = OnSkillChanged;
					
					SetFieldButton(false, true, false, false);
					_skillTarget = player;
					OnUpdateInternal = OnUpdateConfirmSkill;
					
					return;
				}
			}
		}
	}
	
	private void OnSkillChanged()
	{
		// Both branches enable the same buttons; the tutorial branch also moves step 4 to 5 the
		// first time the skill changes.
		if (Application.loadedLevelName == "TutorialGame")
		{
			if (ImmortalCon.TutorialStep == 4)
			{
				TGSManager.Instance.ShowDialog(6);
				ImmortalCon.TutorialStep = 5;
			}
			SetFieldButton(true, true, false, false);
		}
		else
		{
			SetFieldButton(true, true, false, false);
		}
	}
	
	private void SetSkillTargets()		// selected skill을 사용하였을 때 skillTargets를 완성하는 부분
	{
		// Clears the field's reach data before building the area of the selected skill.
		_field.Clear();
		
		bool	bAttackSkill = SkillHelper.IsAttackable(_selectedSkill);
		if (bAttackSkill)
		{
			// 공격 스킬이라면 효과 스킬이 무엇이냐에 따라서 영역 mesh를 만드는 것이 달라진다.
			SkillEffectDirAttack		dirEffect = _selectedSkill.Effects[0] as SkillEffectDirAttack;
			if (dirEffect != null)
			{
				// 방향분사 skill
				DirDefs.CharDir		dir = DirDefs.GetDir(_turnUnit.PosX, _turnUnit.PosY, _skillTarget.PosX, _skillTarget.PosY);
				// kLength means no direction was found from the unit to the target, so the unit's
				// current facing is used instead.
				if (dir == DirDefs.CharDir.kLength)
				{
					Debug.Log("Wrong direction detected: " + _turnUnit.PosX + " "+ _turnUnit.PosY + " " + _skillTarget.PosX + " " + _skillTarget.PosY);
					dir = _turnUnit.ArmedVehicleController.CurrentDir;
				}
				
				_field.FindAttackableReach(_turnUnit.PosX, _turnUnit.PosY, dirEffect.Distance, dir);
			}
			else if (_selectedSkill.Effects[0] is SkillEffectCircularAttack)
			{
				// circular이면 EnableRange로 이동한다.
				_field.FindCircularSkillRange(_turnUnit.PosX, _turnUnit.PosY, _selectedSkill.EnabledRange, 0, BattleField.ReachFlag.kAttackable);
			}
			else
			{
				// 그 이외
				_field.FindSkillRange(_skillTarget.PosX, _skillTarget.PosY, _selectedSkill.SkillRange, 0, BattleField.ReachFlag.kAttackable);
			}
			_field.CreateMesh(BattleField.Reach.kAttackable);
		}
		else
		{
			_field.FindSkillRange(_skillTarget.PosX, _skillTarget.PosY, _selectedSkill.SkillRange, 0, BattleField.ReachFlag.kBuffable);
			_field.CreateMesh(BattleField.Reach.kBuffable);
		}
		
		// The chosen target is always first and is added without the heal or cure filter; the rest
		// are added only if they fall inside the new area.
		_skillTargets.Add(_skillTarget);
		
		if (bAttackSkill)
		{
			foreach (Enemy enemy in _enemies)
			{
				if (enemy != _skillTarget && _field.IsAttackable(enemy.PosX, enemy.PosY))
				{
					_skillTargets.Add(enemy);
				}
			}
		}
		else
		{
			foreach (Player player in _players)
			{
				if (player != _skillTarget && _field.IsBuffable(player.PosX, player.PosY))
				{
					// cure인데 치료할 필요가 없는 녀석은 건너뛴다.
					if (_selectedSkill.Effects[0].Kind == SkillEffect.Category.kCure)
					{
						if (player.IsCursed || player.IsInfected)
						{
							_skillTargets.Add(player);			// 치료할 필요가 있다면 추가
						}
					}
					else if (_selectedSkill.Effects[0].Kind == SkillEffect.Category.kHeal)
					{
						// Heal only adds allies below their current max hit points.
						if (player.HP < player.GetCurrentAbility(Ability.Kind.kHitPoint))
						{
							_skillTargets.Add(player);			// 치료할 필요가 있다면 추가
						}
					}
					else
					{
						_skillTargets.Add(player);
					}
				}
			}
		}
	}
	
	private void CheckEnemyCounter(Enemy enemy)
	{
		// flag설정
		if (_skillTarget is Player)			// playable target
		{
			// Returns before touching _bCounter or _counterTPConsumed, so a buff target keeps
			// whatever values they already had.
			return;								// 지원계라면 여기로 들어온다. 따라서 반격하지 않는다.
		}
		
		_bCounter = true;						// 검사 시작합니다.
		// Counter cost is 20 plus a tenth of the quickness gap, floored at 0. Example: attacker
		// 50, enemy 80 gives 20 + (-30)/10 = 17; integer division truncates toward zero, so -35/10
		// is -3.
		int		counterTPConsumed = 20 + (_turnUnit.GetCurrentAbility(Ability.Kind.kQuickness) - enemy.GetCurrentAbility(Ability.Kind.kQuickness)) / 10;
		counterTPConsumed = Mathf.Max(0, counterTPConsumed);
		// An enemy whose SequenceValue is below the cost cannot counter.
		if (enemy.SequenceValue < counterTPConsumed)
		{
			_bCounter = false;
		}
		// With no skill selected yet, only the cost check applies; the skill rules run again when
		// the skill is confirmed.
		if (_selectedSkill != null && _bCounter)
		{
			if (SkillHelper.IsAttackable(_selectedSkill) == false)
			{
				_bCounter = false;
			}
			else if (SkillHelper.IsNoCounterSkill(_selectedSkill))
			{
				_bCounter = false;
			}
			else if (_field.GetAttackRange(_skillTarget.PosX, _skillTarget.PosY) > 1)
			{
				_bCounter = false;
			}
			else if (_skillTarget.DefSkilledChar.Skills[0].Skill.DisabledRange >= 1)
			{
				_bCounter = false;
			}
		}
		
		// The cost is kept only if a counter will happen.
		_counterTPConsumed = _bCounter ? counterTPConsumed : 0;
	}
	
	private void ReadyForTouchPosition()
	{
		_turnUnit.ArmedVehicleController.UnitInfoController.SetPresentMark(0, true);
		
		SetFieldButton(true, false, true, true);
		CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
		// Rebuilds the movement reach from the unit's current cell.
		FindAllReaches(true);
		
		OnUpdateInternal = OnUpdateTouchPosition;
	}
	private void ReadyForTouchSkillPosition()
	{
		// Skill reach is taken from the unit's current cell, which after a move is the
		// destination.
		FindSkillReaches(_turnUnit.PosX, _turnUnit.PosY);
		SetFieldButton(true, true, true, false);
		CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
		
		OnUpdateInternal = OnUpdateTouchSkillPosition;
	}
	
	private void OnUnitStatusQuit()
	{
		SetFieldButton(true, false, false, false);
	}

	void OnUpdateReady()
	{
		// Magical effects are updated once, at the start of the turn, before any input is taken.
		_turnUnit.UpdateMagicalEffects();
		
		SetFieldButton(true, false, false, false);			// start 단계에서는 버튼을 info만 켜 놓은 상태로 유지한다.
		OnUpdateInternal = OnUpdateStart;
	}
	
	void OnUpdateStart()
	{
		// Waits for any one-shot animation to finish; a unit that reaches this point with 0 HP
		// ends its turn at once.
		if (_turnUnit.ArmedVehicleController.AniController.IsPlayingNoLoop() == false)
		{
			if (_turnUnit.HP == 0)
			{
				CompleteTurn(false);
			}
			else
			{
				ReadyForTouchPosition();
			}
		}
	}

	void OnUpdateTouchPosition()
	{
		if (_selectedFieldButtonIndex == 1)			// wait이라면
		{
			if (Application.loadedLevelName == "TutorialGame")
			{
				// In tutorial steps 1 and 2, wait is refused. The index is reset to -1 so the
				// dialog does not fire again on the next frame.
				if (ImmortalCon.TutorialStep == 1 || ImmortalCon.TutorialStep == 2)
				{
				TGSManager.Instance.ShowDialog(1);
					_selectedFieldButtonIndex = -1;
				}
				else
				{
					CompleteTurn(true);
				}
			}
			else
			{
				CompleteTurn(true);
			}
		}
	}
	
	void OnUpdateMove()
	{
		// Cancel during the walk returns the unit to the origin; the movement meshes are not
		// rebuilt here.
		if (_selectedFieldButtonIndex == 0)			// cancel이다.
		{
			ShowDestArrow(false, 0, 0);
			BackToOrigin(false);
			OnUpdateInternal = OnUpdateTouchPosition;
		}
		else if (_turnUnit.ArmedVehicleController.IsMoving == false)		// 이동중이 아니라면
		{
			// Each step starts only after the previous one ends, so the path is walked one cell
			// per segment.
			if (_field.DoesHaveMorePathToGo())		// 다음 위치로 이동해야 하나?
			{
				Position	targetPos = _field.GetCurrentTargetPos();
				// The direction defaults to north, which covers a target with greater y or the
				// same cell. Example: unit x 2 and target x 3 gives east.
				DirDefs.CharDir	dir = DirDefs.CharDir.kNorth;
				if (_turnUnit.PosX < targetPos.x)
				{
					dir = DirDefs.CharDir.kEast;
				}
				else if (_turnUnit.PosX > targetPos.x)
				{
					dir = DirDefs.CharDir.kWest;
				}
				else if (_turnUnit.PosY > targetPos.y)
				{
					dir = DirDefs.CharDir.kSouth;
				}
				_turnUnit.ArmedVehicleController.ChangeDir(dir);							// 일단 이동하는 방향을 바꾼다.
				// The target is the cell centre, so cell (4,6) becomes (4.5, 0, 6.5).
				_turnUnit.ArmedVehicleController.SetTargetPos(new Vector3(targetPos.x + 0.5f, 0.0f, targetPos.y + 0.5f), true, 0.0f);		// 다음 위치를 TargetPos로 설정
				_turnUnit.ArmedVehicleController.AniController.SetAnimation("CBRun");
			}
			else
			{
				ShowDestArrow(false, 0, 0);
				_turnUnit.ArmedVehicleController.AniController.SetAnimation("CBIdle");
				
				// 이동이 끝났으니 다시 스킬을 사용할 수 있는 상태로 준비해야 하는 것이다.
				if (_onUpdateInternalTemp == OnUpdateMoveAfterAttack)
				{
					SetFieldButton(true, true, false, false);
					OnUpdateInternal = OnUpdateConfirmMovingAfterAttack;
				}
				else
				{
					if (Application.loadedLevelName == "TutorialGame" && ImmortalCon.TutorialStep == 2)
					{
						TGSManager.Instance.ShowDialog(2);
						// The tutorial moves from step 2 to 3 when the move ends.
						ImmortalCon.TutorialStep = 3;
					}
					ReadyForTouchSkillPosition();
				}
			}
		}
	}
	
	void OnUpdateTouchSkillPosition()
	{
		if (_selectedFieldButtonIndex == 0)			// cancel이다.
		{
			if (Application.loadedLevelName == "TutorialGame")
			{
				// At tutorial step 3 both cancel and wait are refused with a dialog, so the player
				// must pick a target.
				if (ImmortalCon.TutorialStep == 3)
				{
					TGSManager.Instance.ShowDialog(3);
					_selectedFieldButtonIndex = -1;
				}
				else
				{
					// Skill meshes are showing here, so the origin reach is rebuilt with true.
					BackToOrigin(true);
					OnUpdateInternal = OnUpdateTouchPosition;
				}
			}
			else
			{
				BackToOrigin(true);
				OnUpdateInternal = OnUpdateTouchPosition;
			}
		}
		else if (_selectedFieldButtonIndex == 1)	// wait이다.
		{
			if (Application.loadedLevelName == "TutorialGame")
			{
				if (ImmortalCon.TutorialStep == 3)
				{
					TGSManager.Instance.ShowDialog(3);
					_selectedFieldButtonIndex = -1;
				}
				else
				{
					CompleteTurn(false);
				}
			}
			else
			{
				// Wait here ends the turn without the wait flag, unlike wait before moving.
				CompleteTurn(false);
			}
		}
	}
	
	void OnUpdateConfirmSkill()
	{
		if (_selectedFieldButtonIndex == 0)			// cancel이다.
		{
			// Tutorial steps 4 and 5 refuse cancel, each with its own dialog.
			if (Application.loadedLevelName == "TutorialGame" && ImmortalCon.TutorialStep == 4)
			{
				TGSManager.Instance.ShowDialog(5);
				_selectedFieldButtonIndex = -1;
			}
			else if (Application.loadedLevelName == "TutorialGame" && ImmortalCon.TutorialStep == 5)
			{
				TGSManager.Instance.ShowDialog(7);
				_selectedFieldButtonIndex = -1;
			}
			else
			{
				BattleInfoController.Instance.Show(false, null, null, 0, true, false);
				// Restores the buttons of whichever touch state led to the confirmation, then
				// returns to that state.
				if (_onUpdateInternalTemp == OnUpdateTouchPosition)
				{
					SetFieldButton(true, false, true, true);
				}
				else
				{
					SetFieldButton(true, true, true, false);
				}
				
				_bCounter = false;						// 취소했으니 반격은 없는 것으로 돌려야 한다.
				_counterTPConsumed = 0;					// TP도 원위치
				
				OnUpdateInternal = _onUpdateInternalTemp;
			}
		}
		else if (_selectedFieldButtonIndex == 1)	// wait이다.
		{
			// With no skill chosen, the press is ignored and the index reset so the state keeps
			// waiting.
			if (BattleInfoController.Instance.SelectedSkill == null)
			{
				_selectedFieldButtonIndex = -1;
				return;
			}
			
			// 선택된 스킬이 없는 경우는 활성화하지 않기 때문에 이렇게 처리한다.
			_selectedSkill = BattleInfoController.Instance.SelectedSkill;
			// Readies the skill and restarts its effect index before any targets are built.
			_selectedSkill.Ready();
			_currentSkillEffect = 0;
			
			if (_selectedSkill.IsMassEffect)
			{
				// 다중효과 스킬이면 이제 스킬 영역을 찾아줘야 한다.
				BattleInfoController.Instance.Show(false, null, null, 0, true, false);
				SetFieldButton(true, true, false, false);
				SetSkillTargets();									// 스킬을 사용했을 때 적용되는 타겟들
				
				OnUpdateInternal = OnUpdateConfirmMassSkill;
			}
			else
			{
				// 단일효과 스킬이면 바로 스킬을 사용하고 이후의 행동을 한다.
				// 스킬을 사용하고 나면 반격을 할 수도 있는데 이것은 따로 처리한다.
				SetFieldButton(false, false, false, false);
				_field.DestroyAbleMeshes();
				
				_skillTargets.Add(_skillTarget);					// 스킬을 사용했을 때 적용되는 타겟들
				
				BattleInfoController.Instance.Show(false, null, null, 0, true, false);
				Enemy	enemy = _skillTarget as Enemy;
				if (enemy != null)
				{
					// Runs the counter check again now that _selectedSkill is set, so the
					// skill-based rules apply.
					CheckEnemyCounter(enemy);		// 반격하는지 여부는 여기서 처리.
				}
				CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
				// The camera refocuses on the unit first; _onUpdateInternalTemp names
				// OnUpdatePlaySkill as the next state.
				OnUpdateInternal = OnUpdateFocusing;
				_onUpdateInternalTemp = OnUpdatePlaySkill;
			}
		}
	}
	
	/// <summary>
	/// Waits for the battle info box to finish before handing over to OnUpdateFocusing.
	/// </summary>
	void OnUpdateShowCounter()
	{
		// info box가 사라지면
		if (BattleInfoController.Instance.IsOver)
		{
			OnUpdateInternal = OnUpdateFocusing;
		}
	}
	
	void OnUpdateConfirmMassSkill()
	{
		if (_selectedFieldButtonIndex == 0)			// cancel이다.
		{
			// Cancel drops the mass targets and rebuilds the reach meshes of the state the
			// selection came from, then shows the single-target info box again.
			_skillTargets.Clear();
			
			if (_onUpdateInternalTemp == OnUpdateTouchPosition)
			{
				FindAllReaches(true);				// canceling을 했을 때 다시 전체 범위를 검색한다.
			}
			else
			{
				FindSkillReaches(_turnUnit.PosX, _turnUnit.PosY);
			}
			
			// An enemy target reshows the counter flag; a player target always shows no counter.
			if (_skillTarget is Player == false)
			{
				BattleInfoController.Instance.Show(true, _turnUnit, _skillTarget, _field.GetAttackRange(_skillTarget.PosX, _skillTarget.PosY), true, _bCounter);
			}
			else
			{
				BattleInfoController.Instance.Show(true, _turnUnit, _skillTarget, _field.GetBuffRange(_skillTarget.PosX, _skillTarget.PosY), true, false);
			}
			SetFieldButton(true, true, false, false);
			
			OnUpdateInternal = OnUpdateConfirmSkill;
		}
		else if (_selectedFieldButtonIndex == 1)	// wait
		{
			BattleInfoController.Instance.Show(false, null, null, 0, true, false);
			SetFieldButton(false, false, false, false);
			
			_field.DestroyAbleMeshes();
			// Counter is cleared for mass skills, so they never trigger a counter.
			_bCounter = false;
			_counterTPConsumed = 0;						// TP도 원위치
			
			CameraController.Instance.TargetPos = _turnUnit.ArmedVehicleController.Transform.position;
			OnUpdateInternal = OnUpdateFocusing;
			_onUpdateInternalTemp = OnUpdatePlaySkill;
		}
	}
	
	protected override void OnUpdateChangeDir()
	{
		// The present mark is hidden only when the direction change leads into playing a skill.
		if (_onUpdateInternalTemp == OnUpdatePlaySkill)	// present mark를 off시켜야 한다.
		{
			_turnUnit.ArmedVehicleController.UnitInfoController.SetPresentMark(0, false);
		}
		base.OnUpdateChangeDir();
	}
	
	private void OnUpdateInfoMode()
	{
		// Back rebuilds the saved state through its Ready or Prepare method so meshes and buttons
		// are restored; if any other state was saved, nothing happens.
		if (_selectedFieldButtonIndex == 1)		// back버튼이라면
		{
			if (_backupForInfoMode == OnUpdateTouchPosition)
			{
				ReadyForTouchPosition();
			}
			else if (_backupForInfoMode == OnUpdateTouchSkillPosition)
			{
				ReadyForTouchSkillPosition();
			}
			else if (_backupForInfoMode == OnUpdateMoveAfterAttack)
			{
				PrepareMovingAfterAttack();
			}
		}
		else if (TouchController.Instance.IsTouchUsed == false)
		{
			TouchInfo	mainTouch = TouchController.Instance.MainTouch;
			
			if (mainTouch.kind == TouchInfo.TouchKind.kEnded && mainTouch.bMoved == false)
			{
				Ray			ray = Camera.main.ScreenPointToRay(mainTouch.currentPos);
				RaycastHit	hitInfo;
				if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, MapController.Instance.LayerMask))
				{
					int		x = (int)hitInfo.point.x;
					int		y = (int)hitInfo.point.z;
					
					// A tapped unit opens the status panel and hides the field buttons;
					// OnUnitStatusQuit brings back the info-only layout.
					if (_field.IsPlayer(x, y))
					{
						foreach (Player player in _players)
						{
							if (player.PosX == x && player.PosY == y)
							{
								UnitStatusController.Instance.Show(player);
								SetFieldButton(false, false, false, false);
							}
						}
					}
					else if (_field.IsEnemy(x, y))
					{
						foreach (Enemy enemy in _enemies)
						{
							if (enemy.PosX == x && enemy.PosY == y)
							{
								UnitStatusController.Instance.Show(enemy);
								SetFieldButton(false, false, false, false);
							}
						}
					}
				}
			}
		}
	}
	
	protected override void OnUpdateMoveAfterAttack()
	{
		// Taps in this state are handled by OnUpdate through CheckMovable; this method only
		// handles wait.
		if (_selectedFieldButtonIndex == 1)			// 이동없이 wait버튼을 눌렀다면...
		{
			CompleteTurn(false);
		}
	}
	
	private void OnUpdateConfirmMovingAfterAttack()
	{
		if (_selectedFieldButtonIndex == 0)			// cancel
		{
			// Cancel returns to the origin and lets the player pick another move-after-attack
			// cell.
			BackToOrigin(false);
			OnUpdateInternal = OnUpdateMoveAfterAttack;
		}
		else if (_selectedFieldButtonIndex == 1)	// wait
		{
			CompleteTurn(false);
		}
	}
	
	/////////////////////////////////////////////
	//	Member variables
	private GameObject							_destArrow;
	
	/// <summary>
	/// Cell and facing saved by SaveOrigin before a move and restored by BackToOrigin on cancel.
	/// </summary>
	private Position							_originPos;
	private DirDefs.CharDir						_originDir;
	
	/// <summary>
	/// State that was active when info mode opened; OnUpdateInfoMode uses it to pick what to
	/// rebuild.
	/// </summary>
	private OnWhateverDelegate					_backupForInfoMode;
}
