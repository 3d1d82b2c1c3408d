/*
 * Player definition. After the shared skilled-character fields it reads an occupation name and an
 * ability block. Its resource load fetches the model prefab from the players folder.
 */
using System.IO;
using UnityEngine;

public class DefPlayer : DefSkilledChar
{
    private Occupation _occupation;
	public Occupation Occupation { get { return _occupation; } }
    
    private Ability _charAbility = new Ability();
    public Ability CharAbility { get { return _charAbility; } }

    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }
        
        // Occupation
        if (!AppHelper.DoesHaveMoreData(reader, "DefPlayer::_occupation"))
        {
            return false;
        }
        // The occupation is resolved by name through OccupationCon while loading, not kept as
        // text.
        _occupation = OccupationCon.Instance.Find(reader.ReadLine());

        // The ability data ends the record, so its result is the record's result.
        return _charAbility.Load(reader);
    }
    
    public override bool LoadResource()
    {
        if (!base.LoadResource())
        {
            return false;
        }

        if (_prefab == null)
        {
            _prefab = Resources.Load("Prefabs/Models/Players/" + ResourceName) as GameObject;
            if (_prefab == null)
            {
                Debug.Log("Failed: _prefab = Resources.Load(Prefabs/Models/Players/" + ResourceName + ") as GameObject");
                return false;
            }
        }

        return true;
    }
}
