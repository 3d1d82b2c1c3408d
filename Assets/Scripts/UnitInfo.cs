/*
 * Keeps the battle state of one unit on top of CharInfo: level, HP, mana, the sequence value shown
 * on the TP gauge, and three timed effects for blessing, curse and infection. The state lives in
 * two UnitStatus structs. _currentStatus changes during play, while _statusBackup is a snapshot
 * taken by BackupStatus. SaveDetail writes that snapshot, and LoadDetail reads values back into
 * the current status. The HP, mana and TP setters also redraw the matching gauge on
 * _armedVehicleController, so Initialize must run and that controller must be set before status is
 * changed.
 */
using UnityEngine;
using System.IO;

public abstract class UnitInfo : CharInfo
{
    /// <summary>
    /// UnitStatus is a struct, so _currentStatus and _statusBackup are separate values, but the
    /// arrays and Ability objects inside them are references; Alloc therefore gives each struct its
    /// own, and Copy copies them element by element.
    /// </summary>
    protected struct UnitStatus
    {
        public int level;
        public int exp;

        public int hp;
        public int mana;

        public int poisonPower;
        /// <summary>
        /// Remaining turns per effect: index 0 for blessing, 1 for curse and 2 for infection, the
        /// same indices passed to ChangeState.
        /// </summary>
        public int[] turnLefts;

        public Ability blessing;
        public int blessingIndex;

        public Ability cursing;
        public int cursingIndex;

        public int sequenceValue;
        public Position pos;
        public DirDefs.CharDir dir;

        //##########################################################################
        public void Copy(UnitStatus status)
        {
            // Alloc must have run on both structs first. Position and direction are not copied, so
            // BackupStatusWithoutPos keeps the previous snapshot's position.
            level = status.level;
            exp = status.exp;

            hp = status.hp;
            mana = status.mana;

            poisonPower = status.poisonPower;
            for (int i = 0; i < turnLefts.Length; ++i) {
                turnLefts[i] = status.turnLefts[i];
            }

            blessing.Copy(status.blessing);
            blessingIndex = status.blessingIndex;

            cursing.Copy(status.cursing);
            cursingIndex = status.cursingIndex;

            sequenceValue = status.sequenceValue;
        }

        //##########################################################################
        public bool Alloc()
        {
            turnLefts = new int[3];
            if (turnLefts == null) {
                Debug.Log("Failed: turnLefts = new int[3]");
                return false;
            }

            blessing = new Ability();
            if (blessing == null) {
                Debug.Log("Failed: blessing = new Ability()");
                return false;
            }

            cursing = new Ability();
            if (cursing == null) {
                Debug.Log("Failed: cursing = new Ability()");
                return false;
            }

            return true;
        }
    };

    //##########################################################################
    public class AISelector
    {
        public Position pos;
        public float value;
        public Skill skill;

        //#######################################################################
        public void Clear()
        {
            // value starts at negative infinity so any finite score compares greater.
            pos = new Position(-1, -1);
            value = Mathf.NegativeInfinity;
            skill = null;
        }
    };

    //##########################################################################
    private int _stimulation = 0;
    private bool _bHitCritical = false;
    private bool _bEvaded = false;
    private bool _bCriticalPlayed = false;
    private bool _bMissPlayed = false;
    private AISelector _aiSelector = null;

    protected ArmedVehicleController _armedVehicleController = null;
    protected DefSkilledChar _defSkillChar = null;

    protected UnitStatus _currentStatus;
    protected UnitStatus _statusBackup;

    //##########################################################################
    protected UnitInfo()
    {
    }

    //##########################################################################
    public ArmedVehicleController ArmedVehicleController
    {
        get {
            return _armedVehicleController;
        }
    }

    public DefSkilledChar DefSkilledChar
    {
        get {
            return _defSkillChar;
        }
    }

    public int Level
    {
        get {
            return _currentStatus.level;
        }
        set {
            _currentStatus.level = value;
        }
    }

    public int HP
    {
        get {
            return _currentStatus.hp;
        }
    }

    public int Mana
    {
        get {
            return _currentStatus.mana;
        }
    }

    public int SequenceValue
    {
        get {
            return _currentStatus.sequenceValue;
        }
        set {
            _currentStatus.sequenceValue = value;
            // SetTP writes the field again and redraws the TP gauge.
            SetTP(value);
        }
    }

    public int PosX
    {
        get {
            // Board coordinates are the vehicle's world x and z, truncated to int; world y is
            // height.
            return (int)_armedVehicleController.Transform.position.x;
        }
    }

    public int PosY
    {
        get {
            return (int)_armedVehicleController.Transform.position.z;
        }
    }

    public int Stimulation
    {
        get {
            return _stimulation;
        }
        set {
            // Stores 80 to 120 percent of the input, truncated, and a positive input that
            // truncates to 0 becomes 1: 1 times 0.9 gives 0 and is stored as 1, while 10 times
            // 1.15 stores 11. SetPureStimulation stores a value without this scaling.
            _stimulation = (int)(value * Random.Range(0.8f, 1.2f));
            _stimulation = (_stimulation == 0 && value > 0) ? 1 : _stimulation;
        }
    }

    public bool DoesHitCritical
    {
        get {
            return _bHitCritical;
        }
        set {
            _bHitCritical = value;
        }
    }

    public bool IsEvaded
    {
        get {
            return _bEvaded;
        }
        set {
            _bEvaded = value;
        }
    }

    public bool IsCriticalPlayed
    {
        get {
            return _bCriticalPlayed;
        }
        set {
            _bCriticalPlayed = value;
        }
    }

    public bool IsMissPlayed
    {
        get {
            return _bMissPlayed;
        }
        set {
            _bMissPlayed = value;
        }
    }

    public bool IsBlessed
    {
        get {
            return _currentStatus.turnLefts[0] > 0;
        }
    }

    public bool IsCursed
    {
        get {
            return _currentStatus.turnLefts[1] > 0;
        }
    }

    public bool IsInfected
    {
        get {
            return _currentStatus.turnLefts[2] > 0;
        }
    }

    public AISelector AISel
    {
        get {
            return _aiSelector;
        }
    }

    //##########################################################################
    public bool Initialize()
    {
        // Must run before any other member touches status; it allocates both status structs and
        // the AI selector and returns false at the first failure.
        if (!_currentStatus.Alloc()) {
            return false;
        }
        if (!_statusBackup.Alloc()) {
            return false;
        }

        _aiSelector = new AISelector();
        if (_aiSelector == null) {
            Debug.Log("Failed: _aiSelector = new AISelector()");
            return false;
        }

        return true;
    }

    //##########################################################################
    public void BackupStatusWithoutPos()
    {
        // Updates the snapshot's values but keeps the position and direction stored by the last
        // BackupStatus.
        _statusBackup.Copy(_currentStatus);
    }

    //##########################################################################
    public void BackupStatus()
    {
        _statusBackup.Copy(_currentStatus);

        _statusBackup.pos.x = PosX;
        _statusBackup.pos.y = PosY;
        _statusBackup.dir = _armedVehicleController.CurrentDir;
    }

    //##########################################################################
    private void SetHP(int hp)
    {
        _currentStatus.hp = hp;
        // Clamps to the range 0 through the current maximum, which includes blessing and curse,
        // then shows the fraction; 30 of 120 sets the gauge to 0.25.
        int maximum_hp = this.GetCurrentAbility(Ability.Kind.kHitPoint);
        _currentStatus.hp = Mathf.Clamp(_currentStatus.hp, 0, maximum_hp);
        _armedVehicleController.UnitInfoController.HPGauge.SetGauge((float)_currentStatus.hp / maximum_hp);
    }

    //##########################################################################
    private void SetMana(int mana)
    {
        _currentStatus.mana = mana;
        int maximum_mana = this.GetCurrentAbility(Ability.Kind.kMana);
        _currentStatus.mana = Mathf.Clamp(_currentStatus.mana, 0, maximum_mana);
        _armedVehicleController.UnitInfoController.ManaGauge.SetGauge((float)_currentStatus.mana / maximum_mana);
    }

    //##########################################################################
    private void SetTP(int tp)
    {
        _currentStatus.sequenceValue = tp;
        // Values above 100 fill the gauge; otherwise the gauge shows one hundredth of the value,
        // so 45 shows 0.45.
        _armedVehicleController.UnitInfoController.TPGauge.SetGauge((_currentStatus.sequenceValue > 100) ? 1 : _currentStatus.sequenceValue * 0.01f);
    }

    //##########################################################################
    public void ChangeHP(int change)
    {
        this.SetHP(_currentStatus.hp + change);
    }

    //##########################################################################
    public void ChangeMana(int change)
    {
        this.SetMana(_currentStatus.mana + change);
    }

    //##########################################################################
    public int GetAbilityFixer(Ability.Kind kind)
    {
        return this.GetAbilityFixer((int)kind);
    }

    //##########################################################################
    public int GetPureAbility(Ability.Kind kind)
    {
        return this.GetPureAbility((int)kind);
    }

    //##########################################################################
    public int GetCurrentAbility(Ability.Kind kind)
    {
        return this.GetCurrentAbility((int)kind);
    }

    //##########################################################################
    public int GetCurrentAbility(int index)
    {
        // Adds the subclass's pure value to the effect modifier from GetAbilityFixer.
        return (this.GetPureAbility(index) + this.GetAbilityFixer(index));
    }

    //##########################################################################
    public void SetBuffState()
    {
        for (int i = 0; i < _currentStatus.turnLefts.Length; ++i) {
            _armedVehicleController.UnitInfoController.ChangeState(i, (_currentStatus.turnLefts[i] > 0));
        }
    }

    //##########################################################################
    public void SetBlessing(int abilityIndex, int effect, int duration)
    {
        _currentStatus.blessing.Clear();
        // Clearing first makes a new blessing replace the old one instead of adding to it, so only
        // one ability index carries a blessing at a time.
        _currentStatus.blessing[abilityIndex] = effect;
        _currentStatus.blessingIndex = abilityIndex;
        _currentStatus.turnLefts[0] = duration;
        _armedVehicleController.UnitInfoController.ChangeState(0, true);
    }

    //##########################################################################
    public void SetCursing(int abilityIndex, int effect, int duration)
    {
        _currentStatus.cursing.Clear();
        // Stored negated so GetAbilityFixer can simply add: a blessing of 5 and a curse of 3 on
        // the same ability give a modifier of 2.
        _currentStatus.cursing[abilityIndex] = -effect;
        _currentStatus.cursingIndex = abilityIndex;
        _currentStatus.turnLefts[1] = duration;
        _armedVehicleController.UnitInfoController.ChangeState(1, true);
    }

    //##########################################################################
    public void SetInfection(int poisonPower, int duration)
    {
        _currentStatus.poisonPower = poisonPower;
        _currentStatus.turnLefts[2] = duration;
        _armedVehicleController.UnitInfoController.ChangeState(2, true);
    }

    //##########################################################################
    public void ClearAllMagicalEffects(bool bExceptBlessing)
    {
        // With bExceptBlessing true, index 0 is skipped and the blessing keeps both its turns and
        // its values; SetBuffState then refreshes all three state icons.
        for (int i = 0; i < _currentStatus.turnLefts.Length; ++i) {
            if (bExceptBlessing && i == 0) {
                continue;
            }
            _currentStatus.turnLefts[i] = 0;
            if (i == 0) {
                _currentStatus.blessing.Clear();
            } else if (i == 2) {
                _currentStatus.cursing.Clear();
            }
        }

        SetBuffState();
    }

    //##########################################################################
    public void UpdateMagicalEffects()
    {
        // Each call takes one turn from every running effect; blessing and curse lose their values
        // and icons when their count reaches 0.
        if (_currentStatus.turnLefts[0] > 0) {
            --_currentStatus.turnLefts[0];
            if (_currentStatus.turnLefts[0] <= 0) {
                _currentStatus.blessing.Clear();
                _armedVehicleController.UnitInfoController.ChangeState(0, false);
            }
        }

        if (_currentStatus.turnLefts[1] > 0) {
            --_currentStatus.turnLefts[1];
            if (_currentStatus.turnLefts[1] <= 0) {
                _currentStatus.cursing.Clear();
                _armedVehicleController.UnitInfoController.ChangeState(1, false);
            }
        }

        if (_currentStatus.turnLefts[2] > 0) {
            // Infection deals poisonPower damage on every call while turns remain and shows it as
            // a poison point just above the unit; with 3 turns left and power 10, the unit loses
            // 30 HP over three calls, and SetHP keeps HP from going below 0.
            PointGroupController.Instance.Clear();

            Vector3 pos = _armedVehicleController.Transform.position;
            pos.y += _armedVehicleController.UnitInfoController.Lift + 0.1f;
            PointGroupController.Instance.AddPoint(pos.x, pos.y, pos.z, _currentStatus.poisonPower, (int)PointGroupController.PointKind.kPoison);
            // Player units play CBHit, all other units play Hit.
            _armedVehicleController.AniController.SetAnimation((this is Player) ? "CBHit" : "Hit");
            this.ChangeHP(-_currentStatus.poisonPower);

            --_currentStatus.turnLefts[2];
            if (_currentStatus.turnLefts[2] <= 0) {
                // Poison has no ability values of its own, so a curse still running keeps its
                // values.
                _armedVehicleController.UnitInfoController.ChangeState(2, false);
            }
        }
    }

    //##########################################################################
    public virtual bool LoadSkillResources()
    {
        return true;
    }

    //##########################################################################
    public virtual int GetAbilityFixer(int index)
    {
        // The base version sums the blessing and curse tables; subclasses may override it.
        return (_currentStatus.blessing[index] + _currentStatus.cursing[index]);
    }

    //##########################################################################
    public virtual int GetPureAbility(int index)
    {
        // Base units have no pure ability, so their maximum HP and mana come only from effects
        // unless a subclass overrides this.
        return 0;
    }

    //##########################################################################
    public void ReadyForBattle(int x, int y, DirDefs.CharDir dir)
    {
        _armedVehicleController.Move(x, y);
        _armedVehicleController.ChangeDirImmediately(dir);

        // HP and mana must be set after the ability values exist, since their maximum comes from
        // GetCurrentAbility. Clearing effects first means a stale blessing cannot remain in that
        // maximum.
        this.ClearAllMagicalEffects(false);
        this.SetHP(this.GetCurrentAbility(Ability.Kind.kHitPoint));
        this.SetMana(this.GetCurrentAbility(Ability.Kind.kMana));
        // Set directly instead of through SetTP, so the TP gauge is not redrawn here;
        // ReadyForBattleOnIntroduce redraws it.
        _currentStatus.sequenceValue = 0;

        // This snapshot, with position and direction, is what SaveDetail writes.
        this.BackupStatus();

        // The unit and its shadow stay hidden until ReadyForBattleOnIntroduce shows them.
        _gameObject.SetActive(false);
        _vehicleController.Shadow.Show(false);
    }

    //##########################################################################
    public void ReadyForBattleOnQuickLoad()
    {
        // Unlike ReadyForBattle, leaves position, HP, mana and effects as they are, then only
        // takes the snapshot and hides the unit.
        this.BackupStatus();

        _gameObject.SetActive(false);
        _vehicleController.Shadow.Show(false);
    }

    //##########################################################################
    public void ReadyForBattleOnIntroduce()
    {
        _gameObject.SetActive(true);
        _vehicleController.Shadow.Show(true);

        _armedVehicleController.UnitInfoController.EnableGauge(true);

        // Re-applies the stored values through the setters so every gauge and state icon matches
        // them, since LoadDetail writes the fields without touching any gauge; HP and mana are
        // clamped to the current maximum on the way.
        this.SetHP(_currentStatus.hp);
        this.SetMana(_currentStatus.mana);
        this.SetTP(_currentStatus.sequenceValue);
        this.SetBuffState();
    }

    //##########################################################################
    public void ClearBattleInfo()
    {
        // Resets the per-action combat flags and leaves status and effects alone.
        _stimulation = 0;
        _bHitCritical = false;
        _bEvaded = false;
        _bCriticalPlayed = false;
        _bMissPlayed = false;
    }

    //##########################################################################
    public void SetPureStimulation(int stimulation)
    {
        _stimulation = stimulation;
    }

    //##########################################################################
    public virtual void SaveDetail(StreamWriter writer)
    {
        // Writes fifteen lines in fixed order from the backup snapshot: ID, x, y, direction, HP,
        // mana, sequence value, then index, value and turns for blessing and for curse, then
        // poison power and infection turns. Only the one ability value at each effect index is
        // saved.
        writer.WriteLine(_defChar.ID);
        writer.WriteLine(_statusBackup.pos.x);
        writer.WriteLine(_statusBackup.pos.y);
        writer.WriteLine((int)_statusBackup.dir);
        writer.WriteLine(_statusBackup.hp);
        writer.WriteLine(_statusBackup.mana);
        writer.WriteLine(_statusBackup.sequenceValue);
        writer.WriteLine(_statusBackup.blessingIndex);
        writer.WriteLine(_statusBackup.blessing[_statusBackup.blessingIndex]);
        writer.WriteLine(_statusBackup.turnLefts[0]);
        writer.WriteLine(_statusBackup.cursingIndex);
        writer.WriteLine(_statusBackup.cursing[_statusBackup.cursingIndex]);
        writer.WriteLine(_statusBackup.turnLefts[1]);
        writer.WriteLine(_statusBackup.poisonPower);
        writer.WriteLine(_statusBackup.turnLefts[2]);
    }

    //##########################################################################
    public static bool CheckDetail(StreamReader reader)
    {
        // Checks that fifteen lines, the count SaveDetail writes, are present, and consumes them
        // from the reader as it goes.
        for (int i = 0; i < 15; ++i) {
            if (!AppHelper.DoesHaveMoreData(reader, "UnitInfo::data" + i)) {
                return false;
            }
            reader.ReadLine();
        }
        return true;
    }

    //##########################################################################
    public virtual void LoadDetail(StreamReader reader)
    {
        // Reads fourteen lines starting at x, so the reader must already be past the ID line that
        // SaveDetail writes first. Values go straight into the current status with no clamping and
        // no gauge updates.
        int posX = int.Parse(reader.ReadLine());
        int posY = int.Parse(reader.ReadLine());
        _armedVehicleController.Move(posX, posY);

        DirDefs.CharDir dir = (DirDefs.CharDir)int.Parse(reader.ReadLine());
        _armedVehicleController.ChangeDirImmediately(dir);

        _currentStatus.hp = int.Parse(reader.ReadLine());
        _currentStatus.mana = int.Parse(reader.ReadLine());
        _currentStatus.sequenceValue = int.Parse(reader.ReadLine());

        _currentStatus.blessingIndex = int.Parse(reader.ReadLine());
        int blessing = int.Parse(reader.ReadLine());
        // Clearing and then setting one index rebuilds the single-entry table that SaveDetail
        // stored.
        _currentStatus.blessing.Clear();
        _currentStatus.blessing[_currentStatus.blessingIndex] = blessing;
        _currentStatus.turnLefts[0] = int.Parse(reader.ReadLine());

        _currentStatus.cursingIndex = int.Parse(reader.ReadLine());
        int cursing = int.Parse(reader.ReadLine());
        _currentStatus.cursing.Clear();
        _currentStatus.cursing[_currentStatus.cursingIndex] = cursing;
        _currentStatus.turnLefts[1] = int.Parse(reader.ReadLine());

        _currentStatus.poisonPower = int.Parse(reader.ReadLine());
        _currentStatus.turnLefts[2] = int.Parse(reader.ReadLine());
    }

}
