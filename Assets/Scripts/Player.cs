/*
 * Holds a playable character's definition, equipment, party membership and level progress, and
 * builds its scene object and weapon objects. Initialize finds the definition by ID and loads
 * resources; InitializeWithoutLoading stops after the lookup so LoadResources can run later.
 * Abilities come from occupation and character values scaled by level plus each equipped item's
 * change. Backup and GoToPast snapshot and restore level and experience, and SaveGeneralInfo and
 * LoadGeneralInfo write and read a line-per-value record.
 */
using UnityEngine;
using System.IO;

public class Player : UnitInfo {
	public static readonly int LEVEL_UP_EXP = 100;

	private PlayerController _controller;
	private DefPlayer _defPlayer;
	private DefItem _itemWeapon;
	private DefItem _itemArmor;
	private DefItem _itemAccessory;

	private bool _bPartyMember;

	private GameObject _mainWeapon;
	private GameObject _subWeapon;

	private int _oldLevel;
	private int _oldExp;

	/// <summary>
	/// Returns true with nothing done when no weapon is equipped; otherwise it loads the item's
	/// resource, clears the controller's weapon slots, then instantiates and registers the main
	/// weapon and, if the item has one, the sub weapon.
	/// </summary>
	private bool LoadWeapon() {
		if (_itemWeapon != null) {
			// Weapon objects from an earlier load are destroyed before new ones are made.
			DestroyWeaponGameObject();
			if (!_itemWeapon.LoadResource()) {
				return false;
			}

			_controller.UnitSlotRegistry.ClearWeaponSlotRegistries();
 
			if ((_mainWeapon = Object.Instantiate(_itemWeapon.Resource) as GameObject) == null) {
				Debug.Log("Failed: _mainWeapon = Instantiate(_itemWeapon.Resource) as GameObject");
				return false;
			}
 
			_controller.UnitSlotRegistry.RegisterWeapon(_mainWeapon.transform);

			if (_itemWeapon.SubResource != null) {
				if ((_subWeapon = Object.Instantiate(_itemWeapon.SubResource) as GameObject) == null) {
					Debug.Log("Failed: _subWeapon = Instantiate(_itemWeapon.SubResource) as GameObject");
					return false;
				}

				_controller.UnitSlotRegistry.RegisterSubWeapon(_subWeapon.transform);
			}
		}

		return true;
	}

	private int GetLevelAbility(int index, int level) {
		// Multiplication runs before the integer division, so with basis 20, increase 8, character
		// value 2 and level 5 the result is 20 + 10 * 5 / 10 = 25.
		return _defPlayer.Occupation.Basis[index] + (_defPlayer.Occupation.IncPerLevel[index] + _defPlayer.CharAbility[index]) * level / 10;
	}
 
	public override bool Initialize(int id) {
		if (!Initialize()) {
			return false;
		}

		if (_defPlayer == null) {
			_defPlayer = DefCharCon.Instance.FindPlayer(id);
			if (_defPlayer == null) {
				Debug.Log("Failed: _defPlayer = DefCharCon.Instance.FindPlayer(" + id + ")");
				return false;
			}
		}
 
		return LoadResources();
	}

	public override void OnDestroy() {
		DestroyWeaponGameObject();

		base.OnDestroy();
	}
	
	public void OnDie() {
		DestroyWeaponGameObject();

		Object.DestroyImmediate(_gameObject);
	}

	public override int GetAbilityFixer(int index) {
		int fixer = base.GetAbilityFixer(index);

		if (_itemWeapon != null) {
			fixer += _itemWeapon.Change[index];
		}

		if (_itemArmor != null) {
			fixer += _itemArmor.Change[index];
		}

		if (_itemAccessory != null) {
			fixer += _itemAccessory.Change[index];
		}

		return fixer;
	}

	public override int GetPureAbility(int index) {
		return GetLevelAbility(index, _currentStatus.level);
	}
 
	public override bool LoadSkillResources() {
		foreach (DefSkilledChar.DefSkillRef skillRef in _defPlayer.Skills) {
			if (!skillRef.Skill.LoadResource()) {
				Debug.Log("Failed: s.LoadResource() [" + _defPlayer.Name + "]");
				return false;
			}
		}
 
		return true;
	}

	public bool InitializeWithoutLoading(int id) {
		if (!Initialize()) {
			return false;
		}

		if (_defPlayer == null) {
			_defPlayer = DefCharCon.Instance.FindPlayer(id);
			if (_defPlayer == null) {
				Debug.Log("Failed: _defPlayer = DefCharCon.Instance.FindPlayer(" + id + ")");
				return false;
			}
		}
 
		return true;
	}

	public bool LoadResources() {
		if (_defPlayer == null) {
			Debug.Log("Player definition was not found.");
			return false;
		}

		// Points the inherited definition references at this player's data before anything loads.
		_defChar = _defPlayer;
		_defSkillChar = _defPlayer;

		if (!_defPlayer.LoadResource()) {
			Debug.Log("Failed: _defPlayer.LoadResource()");
			return false;
		}

		// The scene object and its PlayerController are made once; later calls reuse them.
		if (_gameObject == null) {
			_gameObject = _defPlayer.Instantiate();
			if (_gameObject == null) {
				Debug.Log("Failed: _gameObject = _defPlayer.Instantiate()");
				return false;
			}
 
			_controller = _gameObject.GetComponent<PlayerController>();
			if (_controller == null) {
				Debug.Log("Failed: _controller = _gameObject.GetComponent<PlayerController>()");
				return false;
			}
		}
 
		_vehicleController = _controller;
		_armedVehicleController = _controller;
 
		if (_itemAccessory != null) {
			if (!_itemAccessory.LoadResource()) {
				return false;
			}
		}
		
		return LoadWeapon();
	}

	public bool LoadWeapon(DefItem item) {
		// Removes the old weapon's objects and releases its resource before the new item replaces
		// it.
		if (_itemWeapon != null) {
			DestroyWeaponGameObject();
		}

		_itemWeapon = item;
 
		return LoadWeapon();
	}
 
	public void LoadArmor(DefItem item) {
		_itemArmor = item;
	}

	public bool LoadAccessory(DefItem item) {
		_itemAccessory = item;
 
		// A null accessory unequips it and counts as success.
		return (_itemAccessory != null)? _itemAccessory.LoadResource() : true;
	}

	public void EnableWeapon(bool bEnable) {
		if (_mainWeapon != null) {
			_mainWeapon.SetActive(bEnable);
		}

		if (_subWeapon != null) {
			_subWeapon.SetActive(bEnable);
		}
	}

	public void DestroyWeaponGameObject() {
		if (_mainWeapon != null) {
			Object.DestroyImmediate(_mainWeapon);
			_mainWeapon = null;
		}

		if (_subWeapon != null) {
			Object.DestroyImmediate(_subWeapon);
			_subWeapon = null;
		}

		if (_itemWeapon != null) {
			_itemWeapon.ReleaseResource();
		}
	}

	public void AddExp(int exp) {
		_currentStatus.exp += exp;
	}

	public int GetIncByLevelUp(int index) {
		// Difference between this level and the one below; with the numbers above, level 4 gives
		// 20 + 40 / 10 = 24, so level 5 adds 25 - 24 = 1.
		return GetLevelAbility(index, _currentStatus.level) - GetLevelAbility(index, _currentStatus.level - 1);
	}

	public void Backup() {
		_oldLevel = _currentStatus.level;
		_oldExp = _currentStatus.exp;
	}

	public void GoToPast() {
		_currentStatus.level = _oldLevel;
		_currentStatus.exp = _oldExp;
	}

	public void HidePlayer() {
		_gameObject.SetActive(false);
	}
	
	public void ClearExperience() {
		_currentStatus.exp = 0;
	}

	/// <summary>
	/// Writes nine lines: ID, backup level and experience, the three item IDs with -1 for an empty
	/// slot, the snapshot level and experience, and the party flag.
	/// </summary>
	public void SaveGeneralInfo(StreamWriter writer) {
		writer.WriteLine(_defPlayer.ID);

		writer.WriteLine(_statusBackup.level);
		writer.WriteLine(_statusBackup.exp);

		writer.WriteLine((_itemWeapon == null)? -1 : _itemWeapon.ID);
		writer.WriteLine((_itemArmor == null)? -1 : _itemArmor.ID);
		writer.WriteLine((_itemAccessory == null)? -1 : _itemAccessory.ID);

		writer.WriteLine(_oldLevel);
		writer.WriteLine(_oldExp);

		writer.WriteLine(_bPartyMember);
	}

	public static bool CheckGeneralInfo(StreamReader reader) {
		// Checks for and reads past eight lines one at a time, returning false at the first one
		// missing.
		for (int i = 0; i < 8; i++) {
			if (!AppHelper.DoesHaveMoreData(reader, "Player::data" + i)) {
				return false;
			}

			reader.ReadLine();
		}

		return true;
	}

	/// <summary>
	/// Reads level, experience, three item IDs, snapshot level and experience, and the party flag,
	/// the sequence SaveGeneralInfo writes after its ID line; level and experience go into the
	/// current status. int.Parse and bool.Parse throw on text they cannot parse.
	/// </summary>
	public void LoadGeneralInfo(StreamReader reader) {
		_currentStatus.level = int.Parse(reader.ReadLine());
		_currentStatus.exp = int.Parse(reader.ReadLine());

		_itemWeapon = DefItemCon.Instance.Find(int.Parse(reader.ReadLine()));
		_itemArmor = DefItemCon.Instance.Find(int.Parse(reader.ReadLine()));
		_itemAccessory = DefItemCon.Instance.Find(int.Parse(reader.ReadLine()));

		_oldLevel = int.Parse(reader.ReadLine());
		_oldExp = int.Parse(reader.ReadLine());

		_bPartyMember = bool.Parse(reader.ReadLine());
	}

	public PlayerController Controller {
		get { return _controller; }
	}
 
	public DefPlayer DefPlayer {
		get { return _defPlayer; }
	}
	
	public DefItem ItemWeapon {
		get { return _itemWeapon; }
	}

	public DefItem ItemArmor {
		get { return _itemArmor; }
	}

	public DefItem ItemAccessory {
		get { return _itemAccessory; }
	}
 
	public int Exp {
		get { return _currentStatus.exp; }
	}

	public bool IsLevelUp {
		get {
			// Reading this property spends 100 experience and raises the level by one when enough
			// is stored, so 250 experience gives two true reads, leaving 50, before it returns
			// false.
			bool bLevelUp = _currentStatus.exp >= LEVEL_UP_EXP;

 			if (bLevelUp) {
				_currentStatus.exp -= LEVEL_UP_EXP;
				++_currentStatus.level;
			}

			return bLevelUp;
		}
	}

	public bool IsPartyMember {
		get { return _bPartyMember; }
		set { _bPartyMember = value; }
	}

	public int OldLevel {
		get { return _oldLevel; }
	}

	public int OldExp {
		get { return _oldExp; }
	}
}
