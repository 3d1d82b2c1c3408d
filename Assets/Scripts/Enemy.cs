/*
 * Builds an enemy unit from a definition looked up by id. Initialize loads the definition's
 * resources, creates its game object and takes the EnemyController from it. It then points the
 * shared UnitInfo fields at that definition and controller, and classifies the enemy from its
 * skills. SaveDetail writes the object id, the base unit detail, the three AI lines and the backup
 * experience, in that order. CheckEnemyDetail walks the same lines only to validate them.
 * LoadDetail starts at the base detail, so the caller must read the id line before calling it.
 */
using UnityEngine;
using System.IO;

public class Enemy : UnitInfo
{
    private EnemyController _controller = null;
    private DefEnemy _defEnemy = null;
    private EnemyAI _ai = null;
    private int _enemyType = 0;
    private Position _originalPos;
    private bool _bAwoken = false;

    public Enemy()
    {
    }

    public EnemyController Controller
    {
        get { return _controller; }
    }

    public DefEnemy DefEnemy
    {
        get { return _defEnemy; }
    }

    public EnemyAI AI
    {
        get { return _ai; }
    }

    public int EnemyType
    {
        get { return _enemyType; }
    }

    public Position OriginalPos
    {
        get { return _originalPos; }
        set { _originalPos = value; }
    }

    public bool IsAwoken
    {
        get { return _bAwoken; }
        set { _bAwoken = value; }
    }

    /// <summary>
    /// Gets and sets the exp slot of the current status, which Initialize seeds from the
    /// definition's Exp.
    /// </summary>
    public int LeftExp
    {
        get { return _currentStatus.exp; }
        set { _currentStatus.exp = value; }
    }

    public override bool Initialize(int id)
    {
        // The base Initialize runs first, and if it fails nothing enemy-specific is set up.
        if (!Initialize())
        {
            return false;
        }

        // A failure at any step below returns false, but fields assigned in earlier steps stay
        // assigned.
        _defEnemy = DefCharCon.Instance.FindEnemy(id);

        if (_defEnemy == null)
        {
            Debug.Log("Failed: _defEnemy = DefCharCon.Instance.FindEnemy(" + id + ")");
            return false;
        }

        if (!_defEnemy.LoadResource())
        {
            Debug.Log("Failed: _defEnemy.LoadResource()");
            return false;
        } // if (!_defEnemy.LoadResource())

        _gameObject = _defEnemy.Instantiate();

        if (_gameObject == null)
        {
            Debug.Log("Failed: _gameObject = _defEnemy.Instantiate()");
            return false;
        }

        _controller = _gameObject.GetComponent<EnemyController>();

        if (_controller == null)
        {
            Debug.Log("Failed: _controller = _gameObject.GetComponent<EnemyController>()");
            return false;
        }

        // The same definition object fills both the character and the skill-character slots of the
        // base class, and the same controller fills both vehicle slots, so base-class code reaches
        // this enemy through them.
        _defChar = _defEnemy;
        _defSkillChar = _defEnemy;
        _vehicleController = _controller;
        _armedVehicleController = _controller;
        // Level and exp start from the definition's values, not from saved data; LoadDetail later
        // overwrites exp.
        _currentStatus.level = _defEnemy.Level;
        _currentStatus.exp = _defEnemy.Exp;
        _ai = new EnemyAI();

        if (_ai == null)
        {
            Debug.Log("Failed: _ai = new EnemyAI()");
            return false;
        }

        // Enemies with three or more skill entries are kEternal. Otherwise, a first skill whose
        // EnabledRange is over 1 makes the enemy kRanger. Otherwise, the first skill whose first
        // effect is magical decides the type: kMagicalAttacker if it is attackable, kHealer if
        // not. Example: two skills, the first with range 1 and the second magical and attackable,
        // gives kMagicalAttacker. If no effect is magical, _enemyType keeps its initial 0.
        if (_defEnemy.Skills.Length >= 3)
        {
            _enemyType = (int)AppHelper.EnemyType.kEternal;
        }
        else if (_defEnemy.Skills[0].Skill.EnabledRange > 1)
        {
            _enemyType = (int)AppHelper.EnemyType.kRanger;
        }
        else
        {
            foreach (DefSkilledChar.DefSkillRef skill in _defEnemy.Skills)
            {
                if (skill.Skill.Effects[0].IsMagicalEffect)
                {
                    _enemyType = (SkillHelper.IsAttackable(skill.Skill)) ? (int)AppHelper.EnemyType.kMagicalAttacker : (int)AppHelper.EnemyType.kHealer;
                    break;
                }
            }
        }

        return true;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        _defEnemy = null;
        _ai = null;
    }

    /// <summary>
    /// Reads straight from the definition's Ability array; index must be within that array.
    /// </summary>
    public override int GetPureAbility(int index)
    {
        return _defEnemy.Ability[index];
    }

    /// <summary>
    /// Loads the skills in order and stops at the first failure, so the skills before it stay
    /// loaded.
    /// </summary>
    public override bool LoadSkillResources()
    {
        foreach (DefSkilledChar.DefSkillRef skill in _defEnemy.Skills)
        {
            if (!skill.Skill.LoadResource())
            {
                Debug.Log("Failed: s.LoadResource() [Enemy: " + _defEnemy.Name + "]");
                return false;
            } // if (!s.LoadResource())
        }

        return true;
    }

    public override void SaveDetail(StreamWriter writer)
    {
        // The object id goes first so a reader can identify the enemy before the shared unit
        // detail.
        writer.WriteLine(_objID);

        base.SaveDetail(writer);
        _ai.Save(writer);
        // Writes the backup status exp, while LoadDetail reads this line into the current status
        // exp.
        writer.WriteLine(_statusBackup.exp);
    }

    /// <summary>
    /// Mirrors SaveDetail line for line. It skips the id line, delegates the base and AI checks,
    /// then skips the exp line, and returns false as soon as any expected line is missing.
    /// </summary>
    public static bool CheckEnemyDetail(StreamReader reader)
    {
        if (!AppHelper.DoesHaveMoreData(reader, "Enemy::_objID"))
        {
            return false;
        }

        reader.ReadLine();

        if (!UnitInfo.CheckDetail(reader))
        {
            return false;
        }

        if (!EnemyAI.Check(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "Enemy::_leftExp"))
        {
            return false;
        }

        reader.ReadLine();

        return true;
    }

    public override void LoadDetail(StreamReader reader)
    {
        base.LoadDetail(reader);
        _ai.Load(reader);
        // int.Parse throws if the line is not a whole number.
        _currentStatus.exp = int.Parse(reader.ReadLine());
    }
}
