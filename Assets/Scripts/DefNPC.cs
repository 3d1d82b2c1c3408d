/*
 * NPC definition with no extra data fields; its resource load adds the model prefab from the NPCs
 * folder on top of the base reference count and small face.
 */
using UnityEngine;

public class DefNPC : DefChar
{
    public override bool LoadResource()
    {
        if (!base.LoadResource())
        {
            return false;
        }

        if (_prefab == null)
        {
            _prefab = Resources.Load("Prefabs/Models/NPCs/" + ResourceName) as GameObject;
            if (_prefab == null)
            {
                Debug.Log("Failed: _prefab = Resources.Load(Prefabs/Models/NPCs/" + ResourceName + ") as GameObject");
                return false;
            }
        }

        return true;
    }
}
