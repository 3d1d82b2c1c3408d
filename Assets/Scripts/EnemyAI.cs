/*
 * Holds an enemy's behaviour category plus two integers, _range and _target, saved and loaded as
 * three lines in the order category, range, target. _range also backs TurnCount, and _target is
 * exposed through ObjID only for kGuard and through PursuitTarget only for kPursuit. Check skips
 * the same three lines to validate a save.
 */
using System.IO;

public class EnemyAI
{
    public enum Category
    {
        kFreeWill,
        kRange,
        kGuard,
        kWait,
        kPursuit
    }

    private Category _category;
    private int _range = 0;
    private int _target = 0;

    public EnemyAI()
    {
    }

    public Category AI
    {
        get { return _category; }
    }

    public int Range
    {
        get { return _range; }
    }

    public int ObjID
    {
        // Example: with kGuard and _target 7, ObjID is 7 and PursuitTarget is -1.
        get { return ((_category == Category.kGuard) ? _target : -1); }
    }

    public int PursuitTarget
    {
        get { return ((_category == Category.kPursuit) ? _target : -1); }
    }

    public int TurnCount
    {
        get { return _range; }
    }

    public void Save(StreamWriter writer)
    {
        writer.WriteLine((int)_category);
        writer.WriteLine(_range);
        writer.WriteLine(_target);
    }

    /// <summary>
    /// Stops with false at the first missing line, so fields read before it keep their new values.
    /// The category integer is cast to the enum without a range check.
    /// </summary>
    public bool Load(TextReader reader)
    {
        if (!AppHelper.DoesHaveMoreData(reader, "EnemyAI::_category"))
        {
            return false;
        }

        _category = (Category)int.Parse(reader.ReadLine());

        if (!AppHelper.DoesHaveMoreData(reader, "EnemyAI::_range"))
        {
            return false;
        }

        _range = int.Parse(reader.ReadLine());

        if (!AppHelper.DoesHaveMoreData(reader, "EnemyAI::_target"))
        {
            return false;
        }

        _target = int.Parse(reader.ReadLine());

        return true;
    }

    public static bool Check(StreamReader reader)
    {
        // The count of three matches the three lines Save writes.
        for (int i = 0; i < 3; i++)
        {
            if (!AppHelper.DoesHaveMoreData(reader, "EnemyAI::data" + i))
            {
                return false;
            }

            reader.ReadLine();
        }

        return true;
    }
}
