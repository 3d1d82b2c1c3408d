/*
 * Holds a fixed array of integer modifiers, one slot per Kind value, reached by enum or int index,
 * with two display-name tables kept in the same order. Values are duplicated by Clone and Copy.
 * Save writes them as one integer per line, and Load reads them back in that same order.
 */
using System;
using System.IO;

/// <summary>
/// 능력치 보정치
/// 이 능력치는 기본 능력치가 아니다.
/// 장비의 능력치보정이나 스킬이나 각종 이펙트에 따르는 상태효과 등이 EffectAbility로 계산된다.
/// </summary>

public class Ability : ICloneable
{
    /// <summary>
    /// Sized by kLength so every Kind listed before it has a slot. kLength itself is only the count
    /// and has no slot of its own.
    /// </summary>
    protected int[] _state = new int[(int)Kind.kLength];

    public enum Kind
    {
        kAttack,                // 0	공격력
        kDefense,               // 1	방어력
        kHitPoint,              // 2	체힘
        kMovement,              // 3    이동거리
        kQuickness,             // 4    순발력
        kEvasion,               // 5    회피율	
        kCombo,                 // 6    추가 공격 기회
        kCritical,              // 7    치명도
        kMagicalAttack,			// 8    마법 공격력
        kMagicalDefense,		// 9    마법 방어력
        kMana,					// 10	마나
        kLength,                // 11
    }

    /// <summary>
    /// Indexed by (int)Kind, so entries must stay in enum order. KindName and ShortKindName return
    /// these same arrays, so a caller can overwrite their entries.
    /// </summary>
    private static readonly string[] KIND_NAME = 
    {
        "Attack",
        "Defense",
        "Hit Point",
        "Movement",
        "Quickness",
        "Evasion",
        "Combo",
        "Critical",
		"Magical Attack",
		"Magical Defense",
		"Action Point",
    };

	private static readonly string[] SHORT_KIND_NAME = 
    {
        "Att",
        "Def",
        "HP",
        "Mov",
        "Qck",
        "Evs",
        "Cmb",
        "Crt",
		"Matt",
		"Mdef",
		"AP",
    };

    public static string[] KindName { get { return KIND_NAME; } }
	public static string[] ShortKindName { get { return SHORT_KIND_NAME; } }

    public int[] State { get { return _state; } }
    /// <summary>
    /// Both indexers go straight to the array, so an index outside it throws
    /// IndexOutOfRangeException.
    /// </summary>
    public int this[Kind k] { get { return _state[(int)k]; } set { _state[(int)k] = value; } }
    public int this[int i] { get { return _state[i]; } set { _state[i] = value; } }

    public virtual object Clone()
    {
        Ability clone = new Ability();
        if (clone == null)
        {
            return null;
        }

        if (clone.Clone(_state) == false)
        {
            return null;
        }

        return clone;
    }

    public bool Clone(int[] state)
    {
        // Replaces the backing array with a shallow copy of state, so later edits to the argument
        // do not reach this object. The length then follows the argument rather than kLength. A
        // null argument throws before the comparison is reached.
        return ((_state = (state.Clone() as int[])) == null) ? false : true;
    }

    public virtual void Save(StreamWriter writer)
    {
        for (int i = 0; i < _state.Length; i++)
        {
            writer.WriteLine(_state[i]);
        }
    }

    public virtual bool Load(TextReader reader)
    {
        // Reads one line per slot in index order, matching Save. It returns false as soon as
        // AppHelper.DoesHaveMoreData reports missing data, and slots read before that point stay
        // overwritten. A non-integer line makes int.Parse throw.
        for (int i = 0; i < _state.Length; i++)
        {
            if (AppHelper.DoesHaveMoreData(reader, "Ability::_state[" + (Kind)i + "]") == false) return false;
            _state[i] = int.Parse(reader.ReadLine());
        }
        return true;
    }

    public void Clear()
    {
        for (int i = 0; i < _state.Length; i++)
        {
            _state[i] = 0;
        }
    }

    public void Copy(Ability ability)
    {
        // Walks this array's length, so the source must have at least as many slots.
        for (int i = 0; i < _state.Length; i++)
        {
            _state[i] = ability.State[i];
        }
    }
}
