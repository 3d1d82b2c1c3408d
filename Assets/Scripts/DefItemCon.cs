/*
 * Singleton table of item definitions loaded from Definitions/Items, which also counts how many of
 * the loaded items are accessories as each record is read.
 */
using UnityEngine;
using System.IO;

public class DefItemCon : CommonDefCon<DefItem>
{
    private DefItemCon()
    {
    }

    private static DefItemCon _instance = new DefItemCon();

    public static DefItemCon Instance
    {
        get
        {
            return _instance;
        }
    }

    private int _accessoryCount;
    public int AccessoryCount { get { return _accessoryCount; } }
    
    public bool Startup()
	{
		// Reset first so that a retried load after a failure does not add to the count from the
		// earlier attempt.
		_accessoryCount = 0;
		
		return Startup("Definitions/Items");
	}
	
    public DefItem Find(int id)
	{
		foreach (DefItem item in _con)
		{
			if (item.ID == id)
			{
				return item;
			}
		}
		return null;
	}

    protected override bool Load(DefItem item, System.IO.TextReader reader)
	{
        if (item.Load(reader))
        {
            if (item.ItemCategory == DefItem.Category.kAccessory)
            {
                _accessoryCount++;
            }
            
            return true;
        }
        else
        {
            return false;
        }
	}
}
