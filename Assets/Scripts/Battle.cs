/*
 * Runs one tactical battle as a frame-driven state machine: OnUpdateInternal holds the current
 * phase, and _updateTurn counts sub-steps inside that phase. Load builds the field, units, turn
 * order and win/lose conditions from the stage reader, or restores them from a save file when
 * ImmortalCon.NextFlag is 3. It then moves through these phases: fade-in, introductions, condition
 * display, rounds of unit turns, funerals and level-ups, and finally victory or defeat. The owner
 * calls OnUpdate once per frame until it returns true. Quick save and load, restart and quit
 * arrive as menu callbacks and end the machine through a fade-out phase.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class Battle
{
	BattleField			_battleField;
	
	/// <summary>
	/// Owns the turn order. GetCurrent returning null marks the end of a round.
	/// </summary>
	BattleSequence		_battleSequence;

	PlayerTurn			_playerTurn;
	
	EnemyTurn			_enemyTurn;
	
	List<Player>		_players;
	
	List<Enemy>			_enemies;
	
	/// <summary>
	/// Units that reached zero HP this turn. They stay here until their death animation stops
	/// playing in OnUpdateFuneral.
	/// </summary>
	List<UnitInfo>		_cemetery;
	
	BIMustHave			_mustHave;
	
	BIPlayerPos			_playerPos;
	
	BIWinCondition		_winCondition;
	
	BILoseCondition		_loseCondition;
	
	/// <summary>
	/// Current phase handler. When it is null, the battle has ended and OnUpdate reports
	/// completion.
	/// </summary>
	OnWhateverDelegate	OnUpdateInternal;
	
	/// <summary>
	/// Sub-step counter inside the current phase. SetUpdateInternal resets it to 0, so a phase can
	/// restart itself by passing its own handler.
	/// </summary>
	int					_updateTurn;
	
	string				_stageFileName		= string.Empty;
	
	/// <summary>
	/// Instance of the target-arrow prefab. It is created hidden and passed to PlayerTurn.
	/// </summary>
	GameObject			_destArrow;
	
	bool				_bVictory;
	
	/// <summary>
	/// Player whose level-up is shown next. It is set by CheckLevelup and cleared once
	/// LevelUpController is given the player.
	/// </summary>
	Player				_currentLevelUpPlayer;
	
	/// <summary>
	/// Deadline in Time.time seconds, used for the short waits between steps.
	/// </summary>
	float				_targetTime;
	
	int					_introduceIndex;
	
	/// <summary>
	/// Number of unit turns started so far. It is restored from a save and handed to EnemyTurn.
	/// </summary>
	int					_turnCount;

	/// <summary>
	/// True only after a phase has ended the state machine with the victory flag set. While any
	/// phase is still running, this reads false.
	/// </summary>
	public bool DidVictory { get { return OnUpdateInternal == null && _bVictory; } }
	
	void SetUpdateInternal(OnWhateverDelegate onUpdateInternal)
	{
		OnUpdateInternal = onUpdateInternal;
		
		_updateTurn = 0;
	}
	
	/// <summary>
	/// Moves every unit with HP 0 into the cemetery, starts its death animation, hides its gauge
	/// and frees its tile. Removal from the unit lists happens in a second loop, so the lists are
	/// not changed while they are being enumerated. Returns true if the cemetery holds anything,
	/// which sends the caller to OnUpdateFuneral.
	/// </summary>
	bool CheckDie()
	{
		foreach(Player player in _players)
		{
			if(player.HP == 0)
			{
				player.Controller.AniController.SetAnimation("Die", "Die");
				
				player.Controller.UnitInfoController.EnableGauge(false);
				
				// A player who dies while a level-up is pending has its status backed up (without
				// position) before it leaves the player list.
				if(player.IsLevelUp == true)
				{
					player.BackupStatusWithoutPos();
				}
				
				_cemetery.Add(player);
			}
		}
		
		foreach(Enemy enemy in _enemies)
		{
			if(enemy.HP == 0)
			{
				enemy.Controller.AniController.SetAnimation("Die", "Die");
				
				enemy.Controller.UnitInfoController.EnableGauge(false);
				
				_cemetery.Add(enemy);
			}
		}

		// The cemetery can still hold units from earlier calls, so Remove is called for those too.
		// Calling it on a unit that is already gone is harmless for List.
		foreach(UnitInfo unit in _cemetery)
		{
			if(unit is Player == false)
				_enemies.Remove(unit as Enemy);
			else
				_players.Remove(unit as Player);
			
			_battleField.SetObstacle(unit.PosX, unit.PosY, BattleField.ObstacleKind.kNone);
			
			_battleSequence.Remove(unit);
		}
		
		return _cemetery.Count > 0;
	}
	
	/// <summary>
	/// Picks the first player in list order with a pending level-up and switches to the level-up
	/// phase. Each caller puts this check before defeat and victory, so level-ups are shown before
	/// the result.
	/// </summary>
	bool CheckLevelup()
	{
		foreach(Player player in _players)
		{
			if(player.IsLevelUp == true)
			{
				_currentLevelUpPlayer = player;
				
				SetUpdateInternal(OnUpdateLevelUp);
				
				return true;
			}
		}
		
		return false;
	}
	
	void OnLevelParticleDestroyed()
	{
		++_updateTurn;
	}
	
	/// <summary>
	/// Menu callback. It shows the win/lose conditions; the last argument is true here and false
	/// during the opening display.
	/// </summary>
	void OnShowMenu()
	{
		ConditionController.Instance.Show(	true,
											(int)_winCondition.Condition,	_winCondition.Value, 
											(int)_loseCondition.Condition,	_loseCondition.Value, true);
	}
					
	void SetVictory()
	{
		CamDirButtonsController.Instance.Show(false);
			
		TurnListController.Instance.DisappearAll();
		
		SetUpdateInternal(OnUpdateVictory);
	}
	
	void SetDefeat()
	{
		// Runs before the defeat phase starts, as OnRestart also does.
		Players.Instance.GoToPast();
		
		CamDirButtonsController.Instance.Show(false);
			
		TurnListController.Instance.DisappearAll();
		
		SetUpdateInternal(OnUpdateDefeat);
	}
	
	/// <summary>
	/// Only two win categories can end the battle here; any other category returns false. For
	/// example, with kKillSpecificUnit and target ObjID 7, victory comes on the first check after
	/// no enemy with ObjID 7 remains, whatever other enemies are still alive.
	/// </summary>
	bool CheckVictory()
	{
		if(_winCondition.Condition == BIWinCondition.Category.kKillThemAll)
		{
			if(_enemies.Count == 0)
			{
				SetVictory();
				
				return true;
			}
		}
		else if(_winCondition.Condition == BIWinCondition.Category.kKillSpecificUnit)
		{
			foreach(Enemy enemy in _enemies)
			{
				if(enemy.ObjID == _winCondition.EnemyObjID)
					return false;
			}
			
			SetVictory();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Mirrors CheckVictory for losing. kAnnihilation needs an empty player list, and
	/// kLostSpecificUnit triggers once no player's DefPlayer.ID matches PlayerID.
	/// </summary>
	bool CheckDefeat()
	{
		if(_loseCondition.Condition == BILoseCondition.Category.kAnnihilation)
		{
			if(_players.Count == 0)
			{
				SetDefeat();
				
				return true;
			}
		}
		else if(_loseCondition.Condition == BILoseCondition.Category.kLostSpecificUnit)
		{
			foreach(Player player in _players)
			{
				if(player.DefPlayer.ID == _loseCondition.PlayerID)
					return false;
			}
			
			SetDefeat();
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds the whole battle. Any failing step returns false and leaves the battle partly built.
	/// The stage reader is consumed in a fixed order: must-have data, player positions, enemy count
	/// and records, win condition, lose condition. That order matches the stage file layout.
	/// </summary>
	public bool Load(StringReader reader, string stageFileName)
	{
		_stageFileName = stageFileName;

		_battleField			= new BattleField();
		if(_battleField == null)
		{
			Debug.Log("Failed: _battleField = new BattleField()");
			
			return false;
		}
		
		if(_battleField.Startup() == false)
			return false;
		
		
		// The arrow is created once per battle and kept hidden until PlayerTurn uses it.
		_destArrow = GameObject.Instantiate(AppHelper.GetSundries("TargetArrow")) as GameObject;
		if(_destArrow == null)
		{
			Debug.Log("Failed: _destArrow = GameObject.Instantiate(SceneResourceCon.Instance.DestArrowPrefab) as GameObject");
			
			return false;
		}
			
		_destArrow.SetActive(false);

		_cemetery				= new List<UnitInfo>();
		if(_cemetery == null)
		{
			Debug.Log("Failed: _cemetery = new List<UnitInfo>()");
			
			return false;
		}
		
		// The initial capacities are only sizing hints; the lists can grow beyond them.
		_players				= new List<Player>(6);
		if(_players == null)
		{
			Debug.Log("Failed: _players = new List<Player>(6)");
			
			return false;
		}

		_enemies				= new List<Enemy>(32);
		if(_enemies == null)
		{
			Debug.Log("Failed: _enemies = new List<Enemy>(32)");
			
			return false;
		}

		_battleSequence			= new BattleSequence();
		if(_battleSequence == null)
		{
			Debug.Log("Failed: _battleSequence = new BattleSequence()");
			
			return false;
		}
		

		// See if this game was saved
		if(ImmortalCon.NextFlag == 3 && QuickLoad() == false)
			return false;

		
		// After a quick load, the stage file is still read, because the player positions and the
		// win/lose conditions come only from it.
		_mustHave				= new BIMustHave();
		if(_mustHave == null)
		{
			Debug.Log("Failed: _mustHave = new BIMustHave()");
			
			return false;
		}
		
		if(_mustHave.Load(reader) == false)
			return false;
		
		_playerPos				= new BIPlayerPos();
		if(_playerPos == null)
		{
			Debug.Log("Failed: _playerPos = new BIPlayerPos()");
			
			return false;
		}

		if(_playerPos.Load(reader) == false)
			return false;

		if(AppHelper.DoesHaveMoreData(reader, "Battle::enemyCount") == false)
			return false;
		
		int enemyCount = int.Parse(reader.ReadLine());
			
		// On a quick-load start the units already came from the save file. Each stage enemy record
		// is then skipped as eight lines, keeping the reader aligned with the win/lose data that
		// follows.
		for(int i = 0; i < enemyCount; ++i)
		{
			// Skip the enemy data

			if(ImmortalCon.NextFlag == 3)
			{
				for(int j = 0; j < 8; ++j)
					reader.ReadLine();
			}
			else
			{
				if(AppHelper.DoesHaveMoreData(reader, "Battle::objID") == false)
					return false;
				
				int objID = int.Parse(reader.ReadLine());
				
				if(AppHelper.DoesHaveMoreData(reader, "Battle::enemyID") == false)
					return false;
				
				int enemyID = int.Parse(reader.ReadLine());

				Enemy enemy = null;

				if((enemy = CharCon.Instance.Add(CharDefs.Category.kEnemy, enemyID, objID) as Enemy) == null)
				{
					Debug.Log("Could not add an enemy: " + enemyID);
					
					return false;
				}
				
				if(AppHelper.DoesHaveMoreData(reader, "Battle::x") == false)
					return false;
				
				int x = int.Parse(reader.ReadLine());
	
				if(AppHelper.DoesHaveMoreData(reader, "Battle::y") == false)
					return false;
				
				int y = int.Parse(reader.ReadLine());
				
				// The stage position is kept as OriginalPos, separately from the current tile.
				enemy.OriginalPos = new Position(x, y);
				
				if(AppHelper.DoesHaveMoreData(reader, "Battle::dir") == false)
					return false;
				
				DirDefs.CharDir dir = (DirDefs.CharDir)int.Parse(reader.ReadLine());
				
				// Enemy AI settings come from lines that directly follow the direction, so AI.Load
				// must run before anything else reads from this reader.
				if(enemy.AI.Load(reader) == false)
					return false;
				
				if(enemy.LoadSkillResources() == false)
					return false;
				
				enemy.ReadyForBattle(x, y, dir);
				
				_battleField.SetObstacle(x, y, BattleField.ObstacleKind.kEnemy);
				
				_enemies.Add(enemy);
			}
		}
		
		// A fresh start builds players from the platoon; a quick load has already filled _players
		// and the turn order.
		if(ImmortalCon.NextFlag != 3)
		{
			Players.Instance.Backup();
			
			// Platoon slot i uses start position i. Empty slots are skipped but still use up their
			// index, so each member keeps the position of its slot.
			for(int i = 0; i < PlatoonCon.Instance.List.Length; ++i)
			{
				Player player = PlatoonCon.Instance.List[i];
				
				if(player != null)
				{
					if(player.LoadResources() == false)
						return false;
					
					if(player.LoadSkillResources() == false)
						return false;
					
					player.ReadyForBattle(_playerPos.GetPosition(i).x, _playerPos.GetPosition(i).y, _playerPos.GetDir(i)); 
					
					_battleField.SetObstacle(_playerPos.GetPosition(i).x, _playerPos.GetPosition(i).y, BattleField.ObstacleKind.kPlayer);
					
					player.Controller.AniController.BaseAniName = "CBIdle";
					
					_players.Add(player);
				}
			}
			
			// The turn order is built only after both unit lists are complete.
			if(_battleSequence.Startup(_players, _enemies) == false)
				return false;
		}
		
		_winCondition = new BIWinCondition();
			
		if(_winCondition == null)
		{
			Debug.Log("Failed: _winCondition = new BIWinCondition()");
		
			return false;
		}
		
		// Both conditions take the must-have data read earlier.
		if(_winCondition.Load(reader, _mustHave) == false)
			return false;	
		
		_loseCondition = new BILoseCondition();
			
		if(_loseCondition == null)
		{
			Debug.Log("Failed: _loseCondition = new BILoseCondition()");
		
			return false;
		}
		
		if(_loseCondition.Load(reader, _mustHave) == false)
			return false;
		
		_playerTurn	= new PlayerTurn(_battleField, _destArrow, _players, _enemies);
		if(_playerTurn == null)
		{
			Debug.Log("Failed: _playerTurn = new PlayerTurn(_battleField, _destArrow, _enemies)");
			
			return false;
		}
		
		if(_playerTurn.Startup() == false)
			return false;
		
		_enemyTurn = new EnemyTurn(_battleField, _players, _enemies, _loseCondition);
		if(_enemyTurn == null)
		{
			Debug.Log("Failed: _enemyTurn = new EnemyTurn(_battleField, _players, _enemies, _loseCondition)");
			
			return false;
		}

		if(_enemyTurn.Startup() == false)
			return false;
		
		// The pool is sized to the total unit count once the lists are final.
		if(PointGroupController.Instance.Startup(_players.Count + _enemies.Count) == false)
			return false;
		
		// Every player's status is snapshotted once loading is complete.
		Players.Instance.BackupAllStatus();
		
		// The menu actions are bound to this battle instance for as long as it runs.
		MenuController.Instance.OnQuickSaveCallback		= new OnWhateverDelegate(QuickSave);
		MenuController.Instance.OnQuickLoadCallback		= new OnWhateverDelegate(PrepareQuickLoad);
		MenuController.Instance.OnShowCallback			= new OnWhateverDelegate(OnShowMenu);
		MenuController.Instance.OnRestartCallback		= new OnWhateverDelegate(OnRestart);
		MenuController.Instance.OnQuitCallback			= new OnWhateverDelegate(OnQuit);
		
		// The battle opens by waiting for the screen fade-in.
		SetUpdateInternal(OnUpdateWaitFadeIn);
		
		return true;
	}
	
	/// <summary>
	/// Advances the current phase by one frame, then handles two key shortcuts. Returns true once
	/// no phase is left.
	/// </summary>
	public bool OnUpdate()
	{
		if(OnUpdateInternal != null)
			OnUpdateInternal();
			
		// Pressing S ends the state machine at once with victory set, so DidVictory becomes true.
		if(Input.GetKeyUp(KeyCode.S))
		{
			OnUpdateInternal	= null;
			_bVictory			= true;
		}
		
		// Pressing L replays the level-up phase, but only while a player is still waiting for one.
		if(Input.GetKeyUp(KeyCode.L) && _currentLevelUpPlayer != null)
		{
			SetUpdateInternal(OnUpdateLevelUp);
		}
	 	
		return OnUpdateInternal == null;
	}
	
	/// <summary>
	/// Tears down in the order the parts were built and drops every reference. It assumes Load got
	/// far enough to create each part.
	/// </summary>
	public void OnDestroy()
	{
		_battleField.OnDestroy();
		_battleField = null;
		
		_battleSequence.OnDestroy();
		_battleSequence = null;
			
		_playerTurn.OnDestroy();
		_playerTurn = null;
		
		_enemyTurn.OnDestroy();
		_enemyTurn = null;
		
		foreach(Player player in _players)
			player.OnDestroy();
		_players.Clear();
		_players = null;
		
		foreach(Enemy enemy in _enemies)
			enemy.OnDestroy();
		_enemies.Clear();
		_enemies = null;
		
		_cemetery.Clear();
		_cemetery = null;
		
		_mustHave.OnDestroy();
		_mustHave = null;
		
		_playerPos.OnDestroy();
		_playerPos = null;
		
		_winCondition	= null;
		_loseCondition	= null;
	}
	
	/// <summary>
	/// Once the fade-in is done, the camera is sped up and the player introductions start from
	/// index 0.
	/// </summary>
	void OnUpdateWaitFadeIn()
	{
		if(FIOController.Instance.IsFadeIn() == true)
		{
			_introduceIndex = 0;
		
			CameraController.Instance.Speed = 35.0f;
			
			SetUpdateInternal(OnUpdateIntroducePlayer);
		}
	}
		
	/// <summary>
	/// For each player in turn, this moves the camera to it, waits for the camera to arrive, plays
	/// its intro and pauses 0.2 seconds. Re-setting the same handler resets _updateTurn to 0 to
	/// introduce the next one. After the last player it moves on to the enemies.
	/// </summary>
	void OnUpdateIntroducePlayer()
	{
		if(_updateTurn == 0)
		{
			CameraController.Instance.TargetPos = _players[_introduceIndex].ArmedVehicleController.Transform.position;
			
			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{
			if(CameraController.Instance.IsTargetChanging == false)
			{
				_players[_introduceIndex].ReadyForBattleOnIntroduce();
					
				++_introduceIndex;
				
				_targetTime = Time.time + 0.2f;
				
				++_updateTurn;
			}
		}
		else if(_updateTurn == 2)
		{
			if(Time.time >= _targetTime)
			{
				if(_introduceIndex < _players.Count)
					SetUpdateInternal(OnUpdateIntroducePlayer);
				else
				{
					_introduceIndex = 0;
					
					SetUpdateInternal(OnUpdateIntroduceEnemy);
				}
			}
		}
	}
	
	/// <summary>
	/// Introduces enemies the same way as players. It first checks victory, so an enemy list that
	/// already meets the win condition goes straight to the victory phase and never indexes an
	/// empty list.
	/// </summary>
	void OnUpdateIntroduceEnemy()
	{
		if(_updateTurn == 0)
		{
			if(CheckVictory() == false)
			{		
				CameraController.Instance.TargetPos = _enemies[_introduceIndex].ArmedVehicleController.Transform.position;
			
				++_updateTurn;
			}
			else
			{
				// The victory phase was just installed by CheckVictory; the load flag is cleared
				// here.
				ImmortalCon.NextFlag = 0;
			}
		}
		else if(_updateTurn == 1)
		{
			if(CameraController.Instance.IsTargetChanging == false)
			{
				_enemies[_introduceIndex].ReadyForBattleOnIntroduce();
				
				++_introduceIndex;
				
				_targetTime = Time.time + 0.2f;
				
				++_updateTurn;
			}
		}
		else if(_updateTurn == 2)
		{
			if(Time.time >= _targetTime)
			{
				if(_introduceIndex < _enemies.Count)
					SetUpdateInternal(OnUpdateIntroduceEnemy);
				else
				{
					// After the last enemy, the camera slows down and returns to the first player
					// before the conditions are shown.
					CameraController.Instance.Speed = 30.0f;
					CameraController.Instance.TargetPos = _players[0].ArmedVehicleController.Transform.position;
					
					++_updateTurn;
				}
			}
		}
		else if(_updateTurn == 3)
		{
			if(CameraController.Instance.IsTargetChanging == false)
			{
				ConditionController.Instance.Show(	true,
													(int)_winCondition.Condition,	_winCondition.Value, 
													(int)_loseCondition.Condition,	_loseCondition.Value, false);
				
				SetUpdateInternal(OnUpdateDisplayCondition);
			}
		}
	}
	
	/// <summary>
	/// Waits for the condition panel to close, then shows the camera buttons and begins rounds.
	/// </summary>
	void OnUpdateDisplayCondition()
	{
		if(ConditionController.Instance.IsPresent == false)
		{
			CamDirButtonsController.Instance.Show(true);
			
			if(ImmortalCon.NextFlag == 3)
			{
				// On a quick-load start, the loaded turn order is synced only now, after the
				// introductions, and the load flag is cleared.
				_battleSequence.Sync();
				
				ImmortalCon.NextFlag = 0;
			}
			
			SetUpdateInternal(OnUpdateStartRound);
		}
	}
		
	/// <summary>
	/// If no unit is current, a new sequence is decided; the check is repeated on the next frame.
	/// </summary>
	void OnUpdateStartRound()
	{
		if(_battleSequence.GetCurrent() != null)
			SetUpdateInternal(OnUpdateCameraToCurrentUnit);
		else
			_battleSequence.DecideSequence();
	}
	
	/// <summary>
	/// Step 0 aims the camera at the current unit; a null unit ends the state machine. Step 1 waits
	/// for the camera, then snapshots every unit's status, counts the turn and hands control to
	/// EnemyTurn or PlayerTurn.
	/// </summary>
	void OnUpdateCameraToCurrentUnit()
	{
		if(_updateTurn == 0)
		{		
			// Set the initial position
			UnitInfo next = _battleSequence.GetCurrent();

			if(next == null)
			{
				SetUpdateInternal(null);
			}
			else
			{						
				CameraController.Instance.TargetPos = next.ArmedVehicleController.Transform.position;
			}
			
			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{			
			if(CameraController.Instance.IsTargetChanging == false)
			{				
				foreach(Player player in _players)
				{
					player.BackupStatus();
				}
	            foreach(Enemy enemy in _enemies)
	            {
	                enemy.BackupStatus();
	            }
				
				++_turnCount;
			
				// Any current unit that is not an Enemy is treated as a player.
				if(_battleSequence.GetCurrent() as Enemy != null)
				{
					_enemyTurn.StartTurn(_battleSequence.GetCurrent());
					
					_enemyTurn.TurnCount = _turnCount;
					
					SetUpdateInternal(OnUpdateEnemyTurn);
				}
				else
				{
					_playerTurn.StartTurn(_battleSequence.GetCurrent());
					
					SetUpdateInternal(OnUpdatePlayerTurn);
					
					// In the tutorial, the first player turn opens dialog 0 and advances the step
					// to 2.
					if( ImmortalCon.TutorialStep == 1 )
					{
						TGSManager.Instance.ShowDialog( 0 );
						
						ImmortalCon.TutorialStep = 2;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// When the enemy turn reports done, the order of checks is deaths first, then level-ups, then
	/// the next turn.
	/// </summary>
	void OnUpdateEnemyTurn()
	{
		if(_enemyTurn.OnUpdate() == true)
		{
			if(CheckDie() == false)
			{
				if(CheckLevelup() == false)
					SetUpdateInternal(OnUpdateNextTurn);
			}
			else
				SetUpdateInternal(OnUpdateFuneral);
		}
	}
	
	void OnUpdatePlayerTurn()
	{
		if(_playerTurn.OnUpdate() == true)
		{
			if(CheckDie() == false)
			{
				if(CheckLevelup() == false)
					SetUpdateInternal(OnUpdateNextTurn);
			}
			else
				SetUpdateInternal(OnUpdateFuneral);
		}
	}
	
	/// <summary>
	/// Waits until no result panel is present, then ends the current unit's turn. When no unit is
	/// current after TurnOver, the round is over and the next one starts.
	/// </summary>
	void OnUpdateNextTurn()
	{		
		if(	ResultController.Instance.IsPresent == false )
		{
			// The tutorial scene also waits for the advice box. At step 5 it shows dialog 8 and
			// moves to step 6 without ending the turn; the turn ends on a later frame, once the
			// box has closed.
			if(Application.loadedLevelName == "TutorialGame" )
			{
				if( AdviceBoxController.Instance.IsPresent == false )
				{
					if(  ImmortalCon.TutorialStep == 5 )
					{
						TGSManager.Instance.ShowDialog( 8 );
						
						ImmortalCon.TutorialStep = 6;
					}
					else
					{				
						_battleSequence.TurnOver();
								
						if(_battleSequence.GetCurrent() == null)
							SetUpdateInternal(OnUpdateStartRound);
						else
							SetUpdateInternal(OnUpdateCameraToCurrentUnit);
					}
				}
			}
			else
			{
				
				_battleSequence.TurnOver();
						
				if(_battleSequence.GetCurrent() == null)
					SetUpdateInternal(OnUpdateStartRound);
				else
					SetUpdateInternal(OnUpdateCameraToCurrentUnit);
			}
		}
	}
	
	/// <summary>
	/// Walks backwards through the list so that RemoveAt does not shift entries not yet visited.
	/// Each unit whose death animation has finished is destroyed (enemies) or marked dead
	/// (players).
	/// </summary>
	void OnUpdateFuneral()
	{
		for(int i = _cemetery.Count - 1; i >= 0 ;--i)
		{
			if(_cemetery[i].ArmedVehicleController.AniController.IsPlayingNoLoop() == false)
			{
				_cemetery[i].ArmedVehicleController.OnDestroy();
				
				Player player = _cemetery[i] as Player;
				
				if(player == null)
					(_cemetery[i] as Enemy).OnDestroy();
				else
					player.OnDie();
				
				_cemetery.RemoveAt(i);
			}
		}
		
		// Leaves only when every corpse is cleared. The checks short-circuit in the order
		// level-up, defeat, victory, and each installs its own phase if it triggers.
		if(_cemetery.Count == 0 && 
			CheckLevelup() == false && CheckDefeat() == false && CheckVictory() == false)
			SetUpdateInternal(OnUpdateNextTurn);
	}
	
	/// <summary>
	/// Step 0 aims the camera at the player. Step 1 waits for it to arrive. Step 2 spawns the
	/// particle half the unit's lift above it and plays the sound. Step 3 has no branch and simply
	/// waits until the particle's destroy callback bumps the counter. Step 4 opens the panel. Step
	/// 5 waits for a tap. Step 6 closes and re-checks.
	/// </summary>
	void OnUpdateLevelUp()
	{
		if(_updateTurn == 0)
		{
			CameraController.Instance.TargetPos = _currentLevelUpPlayer.ArmedVehicleController.Transform.position;
			
			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{
			if(CameraController.Instance.IsTargetChanging == false)
			{				
				++_updateTurn;
			}
		}
		else if(_updateTurn == 2)
		{
			Vector3 pos = _currentLevelUpPlayer.ArmedVehicleController.Transform.position;
			
			pos.y += _currentLevelUpPlayer.ArmedVehicleController.UnitInfoController.Lift * 0.5f;
			
			GameObject particle = GameObject.Instantiate(SceneResourceCon.Instance.LevelUpPrefab, pos, Quaternion.identity) as GameObject;
			
			if(particle == null)
			{
				// Without a particle or its controller, no callback would ever arrive, so the wait
				// step is skipped and the panel opens directly.
				_updateTurn = 4;
				
				return;
			}
			else
			{
				ParticleController controller = particle.GetComponent<ParticleController>();
				
				if(controller == null)
				{
					_updateTurn = 4;
				
					return;
				}

				controller.OnDestroyCallback = new OnWhateverDelegate(OnLevelParticleDestroyed);
			}
				
			SoundCon.Instance.PlaySound(SceneResourceCon.Instance.LevelUpSound);
			
			// This moves to step 3, which only OnLevelParticleDestroyed can leave.
			++_updateTurn;
		}
		else if(_updateTurn == 4)
		{
			LevelUpController.Instance.Show(_currentLevelUpPlayer);

			_currentLevelUpPlayer = null;
			
			++_updateTurn;
		}
		else if(_updateTurn == 5)
		{
			// A tap counts only when it is a touch that ended without movement, was not used by
			// another control, and the panel has fully appeared.
			if(	TouchController.Instance.IsTouchUsed == false && 
				LevelUpController.Instance.IsAppeared == true)
			{
				TouchInfo touchInfo = TouchController.Instance.MainTouch;
				
				if(touchInfo.kind == TouchInfo.TouchKind.kEnded && touchInfo.bMoved == false)
				{
					LevelUpController.Instance.Show(null);
					
					++_updateTurn;
				}
			}
		}
		else if(_updateTurn == 6)
		{
			// After the panel is gone, another pending level-up, a defeat or a victory takes
			// priority over continuing the turn order.
			if(LevelUpController.Instance.IsPresent == false &&
				CheckLevelup() == false && CheckDefeat() == false && CheckVictory() == false)
			{
				SetUpdateInternal(OnUpdateNextTurn);
			}
		}
	}
	
	/// <summary>
	/// Plays the victory music if enabled, sets every survivor's victory animation and snapshots
	/// its status. It then waits at least 2 seconds and until no one-shot animation is playing,
	/// shows the victory screen, fades out after it completes, and ends with the victory flag set.
	/// </summary>
	void OnUpdateVictory()
	{
		if(_updateTurn == 0)
		{
			if(GameSettings.IsPlayingBGM == true)
				SoundCon.Instance.PlayBGM(SceneResourceCon.Instance.VictoryBGM);

			foreach(Player player in _players)
			{
				player.Controller.AniController.SetAnimation("SoVictory");
				
				player.Controller.UnitInfoController.EnableGauge(false);
				
				player.BackupStatus();
			}
			
			// The 2-second minimum counts from the frame the animations start.
			_targetTime = Time.time + 2.0f;
			
			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{
			bool bCondition = true;
			
			foreach(Player player in _players)
			{
				if(player.Controller.AniController.IsPlayingNoLoop() == true)
					bCondition = false;
			}
			
			if(bCondition == true)
			{
				if(Time.time >= _targetTime)
				{
					VictoryController.Instance.Show();
					
					++_updateTurn;
				}
			}
		}
		else if(_updateTurn == 2)
		{
			if(VictoryController.Instance.IsCompleted == true)
			{
				FIOController.Instance.FadeOut();
				
				++_updateTurn;
			}
		}
		else if(_updateTurn == 3)
		{
			if(FIOController.Instance.IsFadeOutCompleted() == true)
			{
				_bVictory			= true;
				ImmortalCon.NextFlag	= 0;
			
				OnUpdateInternal = null;
			}
		}
	}
	
	/// <summary>
	/// Plays the defeat music if enabled, waits 3 seconds, fades out, and ends the state machine
	/// with victory false.
	/// </summary>
	void OnUpdateDefeat()
	{
		if(_updateTurn == 0)
		{
			if(GameSettings.IsPlayingBGM == true)
				SoundCon.Instance.PlayBGM(SceneResourceCon.Instance.DefeatBGM);
			
			_targetTime = Time.time + 3.0f;
			
			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{
			if(Time.time >= _targetTime)
			{
				FIOController.Instance.FadeOut();
				
				++_updateTurn;
			}
		}
		else if(_updateTurn == 2)
		{
			if(FIOController.Instance.IsFadeOutCompleted() == true)
			{
				_bVictory = false;
			
				OnUpdateInternal = null;
			}
		}
	}
	
	/// <summary>
	/// Shared exit for quick load, restart and quit: it fades out and hides the menu, then ends the
	/// state machine once both are done. What follows depends on the ImmortalCon flags set by the
	/// caller.
	/// </summary>
	void OnUpdatePrepareQuickLoad()
	{
		if(_updateTurn == 0)
		{
			FIOController.Instance.FadeOut();
			
			MenuController.Instance.Hide();

			++_updateTurn;
		}
		else if(_updateTurn == 1)
		{
			if(FIOController.Instance.IsFadeOutCompleted() == true && MenuController.Instance.IsPresent == false)
			{
				OnUpdateInternal = null;
			}
		}
	}
	
	/// <summary>
	/// Writes the battle state as lines between an opener and a closer marker. The order is: stage
	/// name, flag, general player info, platoon, players, enemies, accessories, turn order, turn
	/// count. QuickLoad and PrepareQuickLoad read in exactly this order.
	/// </summary>
	void QuickSaveInternal(string fileName)
	{
		StreamWriter writer = new StreamWriter(AppHelper.GetDocumentsPath() + fileName);
		if(writer == null)
		{
			Debug.Log("Failed: writer = new StreamWriter(" + AppHelper.GetDocumentsPath() + fileName + ")");
			
			return;
		}

		writer.WriteLine("[QuickSaveOpener]");
		
		writer.WriteLine(_stageFileName);
		
		writer.WriteLine(ImmortalCon.IsEdwardDevil);
		
		Players.Instance.SaveGeneralInfoAll(writer);
				
		PlatoonCon.Instance.Save(writer);
		
		// The count comes before the records so the reader knows how many to read.
		writer.WriteLine(_players.Count);
		
		foreach(Player player in _players)
			player.SaveDetail(writer);	// Save everything excluding general information for the Player class
		
		writer.WriteLine(_enemies.Count);
		
		foreach(Enemy enemy in _enemies)
			enemy.SaveDetail(writer);
		
		AccessoryCon.Instance.Save(writer);
		
		_battleSequence.Save(writer);

		writer.WriteLine(_turnCount);
		
		writer.WriteLine("[QuickSaveCloser]");
		
		writer.Close();
	}
	
	/// <summary>
	/// Menu callback that writes the quick-save slot.
	/// </summary>
	void QuickSave()
	{
		QuickSaveInternal("QuickSave.dat");
	}
	
	/// <summary>
	/// Writes the same format to the continue slot, which QuickLoad removes after reading it.
	/// </summary>
	public void SaveContinue()
	{
		QuickSaveInternal("ContinueGame.dat");
	}
	
	/// <summary>
	/// Checks the whole quick-save file with the Check methods before changing any state. Only a
	/// fully well-formed file sets the next stage name and flag 3 and starts the fade-out. Any
	/// failure closes the file and leaves the battle running.
	/// </summary>
	void PrepareQuickLoad()
	{
		StreamReader reader = File.Exists(AppHelper.GetDocumentsPath() + "QuickSave.dat") ? new StreamReader(AppHelper.GetDocumentsPath() + "QuickSave.dat") : null;
		if(reader == null)
		{
			Debug.Log("Failed: reader = new StreamReader(" + AppHelper.GetDocumentsPath() + "QuickSave.dat)");
			
			return;
		}
		
		if(AppHelper.DoesHaveMoreData(reader, "Battle::checker") == false)
		{
			reader.Close();
			
			return;
		}
		
		string opener = reader.ReadLine();
		if(opener != "[QuickSaveOpener]")
		{
			Debug.Log("Wrong quick save file: opener");
			
			reader.Close();
			
			return;
		}
		
		if(AppHelper.DoesHaveMoreData(reader, "Battle::stageFileName") == false)
		{
			reader.Close();
			
			return;
		}
		
		string nextStageName = reader.ReadLine();
		
		if(AppHelper.DoesHaveMoreData(reader, "Battle::IsDevilEdward") == false)
		{
			reader.Close();
			
			return;
		}
		
		// The flag value is only stepped over here; QuickLoad is the one that applies it.
		reader.ReadLine(); // skip it

		if(Players.Instance.LoadGeneralInfoAll(reader, true) == false)
		{
			reader.Close();
			
			return;
		}
				
		if(PlatoonCon.Instance.Load(reader, true) == false)
		{
			reader.Close();
			
			return;
		}
	
		if(AppHelper.DoesHaveMoreData(reader, "Battle::count") == false)
		{
			reader.Close();
			
			return;
		}

		int count = int.Parse(reader.ReadLine());
		
		// The count read from the file decides how many records are validated.
		for(int i = 0; i < count; ++i)
		{
			if(UnitInfo.CheckDetail(reader) == false)
			{
				reader.Close();
				
				return;
			}
		}
		
		if(AppHelper.DoesHaveMoreData(reader, "Battle::count") == false)
		{
			reader.Close();
			
			return;
		}
				
		count = int.Parse(reader.ReadLine());
		
		for(int i = 0; i < count; ++i)
		{
			if(Enemy.CheckEnemyDetail(reader) == false)
			{
				reader.Close();
				
				return;
			}
		}

		if(AccessoryCon.Instance.Check(reader) == false)
		{
			reader.Close();
				
			return;
		}
		
		if(BattleSequence.Check(reader) == false)
		{
			reader.Close();
				
			return;
		}
		
		if(AppHelper.DoesHaveMoreData(reader, "Battle::_turnCount") == false)
		{
			reader.Close();
			
			return;
		}
		
		// Only its presence matters; the turn count is not parsed here.
		reader.ReadLine();
				
		if(AppHelper.DoesHaveMoreData(reader, "Battle::checker") == false)
		{
			reader.Close();
			
			return;
		}
		
		string closer = reader.ReadLine();
		if(closer != "[QuickSaveCloser]")
		{
			Debug.Log("Wrong quick save file: closer");
			
			reader.Close();
			
			return;
		}
		
		reader.Close();
		
		// The stage name is taken from the file, so the reload opens the stage the save was made
		// in.
		ImmortalCon.NextStageName	= nextStageName;
		ImmortalCon.NextFlag		= 3;
			
		SetUpdateInternal(OnUpdatePrepareQuickLoad);
	}
	
	/// <summary>
	/// Restores units, accessories, turn order and turn count from the continue file if one was
	/// requested, otherwise from the quick save. Load calls it before reading the stage file,
	/// because Load later skips the stage's enemy records.
	/// </summary>
	public bool QuickLoad()
	{
		string path = ImmortalCon.IsContinued == true ? "ContinueGame.dat" : "QuickSave.dat";
		
		ImmortalCon.IsContinued = false;
		
		StreamReader reader = new StreamReader(AppHelper.GetDocumentsPath() + path);
		if(reader == null)
		{
			Debug.Log("Failed: reader = new StreamReader(" + AppHelper.GetDocumentsPath() + path + ")");
			
			return false;
		}
		
		// The markers and stage name were already checked by PrepareQuickLoad, so they are skipped
		// here.
		reader.ReadLine();	// skip opener
		
		reader.ReadLine();	// skip stageFileName

		if(AppHelper.DoesHaveMoreData(reader, "Battle::IsDevilEdward") == false)
		{
			reader.Close();
			
			return false;
		}
		
		ImmortalCon.IsEdwardDevil = bool.Parse(reader.ReadLine());
		
		if(Players.Instance.LoadGeneralInfoAll(reader, false) == false)
		{
			reader.Close();
			
			return false;
		}
		
		if(PlatoonCon.Instance.Load(reader, false) == false)
		{
			reader.Close();
			
			return false;
		}
		
		int count;

		// Each player record starts with the player's ID, which selects an existing Players entry;
		// LoadDetail reads the rest.
		count = int.Parse(reader.ReadLine());
		
		for(int i = 0; i < count; ++i)
		{
			int ID = int.Parse(reader.ReadLine());
			
			int index = Players.Instance.FindByID(ID);
			
			if(index == -1)
			{
				Debug.Log("Could not find player: " + ID);
				
				return false;
			}
			
			Player player = Players.Instance[index];
			
			if(player.LoadSkillResources() == false)
				return false;
			
			player.LoadDetail(reader);
			
			player.Controller.AniController.BaseAniName = "CBIdle";
			
			// The tile is taken from the loaded detail, so it is marked occupied only after
			// loading.
			player.ReadyForBattleOnQuickLoad();
			
			_players.Add(player);
			
			_battleField.SetObstacle(player.PosX, player.PosY, BattleField.ObstacleKind.kPlayer);
		}
		
		count = int.Parse(reader.ReadLine());
		
		for(int i = 0; i < count; ++i)
		{
			// Each enemy record begins with objID and then enemy ID, followed by its detail.
			int objID	= int.Parse(reader.ReadLine());
			int ID		= int.Parse(reader.ReadLine());

			Enemy enemy = null;

			if((enemy = CharCon.Instance.Add(CharDefs.Category.kEnemy, ID, objID) as Enemy) == null)
			{
				Debug.Log("Could not add an enemy: " + ID);
				
				return false;
			}
			
			enemy.LoadDetail(reader);

			if(enemy.LoadSkillResources() == false)
				return false;
			
			enemy.ReadyForBattleOnQuickLoad();
			
			// Restored enemies use their saved tile as OriginalPos, since the stage position was
			// skipped.
			enemy.OriginalPos = new Position(enemy.PosX, enemy.PosY);
			
			_enemies.Add(enemy);
			
			_battleField.SetObstacle(enemy.PosX, enemy.PosY, BattleField.ObstacleKind.kEnemy);
		}
		
		if(AccessoryCon.Instance.Load(reader) == false)
		{
			return false;
		}
		
		// The turn order is rebuilt against the freshly filled unit lists, so those lists must be
		// complete first.
		if(_battleSequence.Load(reader, _players, _enemies) == false)
		{
			return false;
		}
		
		_turnCount = int.Parse(reader.ReadLine());
		
		reader.ReadLine();	// skip closer
		
		reader.Close();
		
		// The continue file is used once: it is deleted after a successful load, and the continued
		// flag was already cleared above.
		if(path == "ContinueGame.dat")
			System.IO.File.Delete(AppHelper.GetDocumentsPath() + path);
		
		return true;
	}
	
	/// <summary>
	/// Menu restart: it calls GoToPast, sets flag 2 and leaves through the shared fade-out phase.
	/// </summary>
	void OnRestart()
	{
		Players.Instance.GoToPast();
		
		ImmortalCon.NextFlag		= 2;
			
		SetUpdateInternal(OnUpdatePrepareQuickLoad);
	}

	/// <summary>
	/// Menu quit: it sets flag 777 and leaves through the same fade-out phase.
	/// </summary>
	void OnQuit()
	{
		ImmortalCon.NextFlag = 777;
			
		SetUpdateInternal(OnUpdatePrepareQuickLoad);
	}
}
