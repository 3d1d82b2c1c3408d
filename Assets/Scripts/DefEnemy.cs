/*
 * Enemy definition. After the shared skilled-character fields it reads a level, an experience
 * value and an ability block. Its resource load fetches the model prefab from the enemies folder.
 */
using UnityEngine;
using System.IO;

public class DefEnemy : DefSkilledChar
{
	private int _level;
    public int Level { get { return _level; } }

	private int _exp;
    public int Exp { get { return _exp; } }
    
    private Ability _ability = new Ability();
    public Ability Ability { get { return _ability; } }

    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "DefEnemy::_level"))
        {
            return false;
        }
		_level = int.Parse(reader.ReadLine());

        if (!AppHelper.DoesHaveMoreData(reader, "DefEnemy::_exp"))
        {
            return false;
        }
		_exp = int.Parse(reader.ReadLine());

		// The ability block ends the record, so its result decides whether the whole enemy record
		// loaded.
		return _ability.Load(reader);
    }

    public override bool LoadResource()
    {
        if (!base.LoadResource())
        {
            return false;
        }

        // The base runs first to raise the reference count and load the small face; the prefab is
        // fetched once and kept until a release clears it.
        if (_prefab == null)
        {
            _prefab = Resources.Load("Prefabs/Models/Enemies/" + ResourceName) as GameObject;
            if (_prefab == null)
            {
                Debug.Log("Failed: _prefab = Resources.Load(Prefabs/Models/Enemies/" + ResourceName + ") as GameObject");
                return false;
            }
        }

        return true;
    }
}
