/*
 * Singleton that holds every character definition, with one array per category. Startup reads the
 * Players, Enemies and NPCs text assets in category order. Each asset starts with a record count,
 * and each record is created as a DefPlayer, DefEnemy or DefNPC according to its category, then
 * filled by its own Load from the same reader. The lookups scan one category linearly by ID, and
 * all of them assume Startup has succeeded.
 */
using UnityEngine;
using System.IO;

public class DefCharCon {
    private bool _bInitialized;
    public bool IsInitialized { get { return _bInitialized; } }

    private DefCharCon()
    {
    }

    private static DefCharCon _instance = new DefCharCon();

    public static DefCharCon Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// The outer index is a Category value, and the inner arrays stay null until Startup fills
    /// them.
    /// </summary>
    private DefChar[][] _chars = new DefChar[(int)CharDefs.Category.kLength][];

    public bool Startup()
    {
        if (!_bInitialized)
        {
            // Asset names follow the order of Category, so index i reads the file for category i.
            string[] categories = { "Players", "Enemies", "NPCs" };
            for (int i = 0; i < _chars.Length; ++i)
            {
                int t;

                StringReader reader = AppHelper.StringReaderFromTextAsset("Definitions/" + categories[i]);
                if (reader == null)
                {
                    Debug.Log("Failed: reader = AppHelper.StringReaderFromTextAsset(\"Definitions/" + categories[i]);
                    return false;
                }

                if (!AppHelper.DoesHaveMoreData(reader, "DefCharCon::count[" + i + "]"))
                {
                    return false;
                }
                // The first line of each file is its record count; a value of 4 makes four records
                // read back to back from the same reader.
                int count = int.Parse(reader.ReadLine());

                _chars[i] = new DefChar[count];
                if (_chars[i] == null)
                {
                    Debug.Log("Failed: _chars[i] = new DefChar[" + count + "]");
                    return false;
                }

                for (t = 0; t < _chars[i].Length; ++t)
                {
                    // The category chooses the subclass, so each file's record layout must match
                    // that subclass's Load.
                    switch (i)
                    {
                        case (int)CharDefs.Category.kPlayer: _chars[i][t] = new DefPlayer(); break;
                        case (int)CharDefs.Category.kEnemy: _chars[i][t] = new DefEnemy(); break;
                        default: _chars[i][t] = new DefNPC(); break;
                    }
                    if (_chars[i][t] == null)
                    {
                        Debug.Log("Failed: _chars[" + i + "][" + t + "] = new DefChar()");
                        return false;
                    }

                    // A failed record returns false with _bInitialized still false, so the next
                    // Startup re-reads every category from the first.
                    if (!_chars[i][t].Load(reader))
                    {
                        return false;
                    }
                }
            }

            _bInitialized = true;
        }
        
        return true;
    }
    
    public DefPlayer FindPlayer(int id)
    {
        for (int i = 0; i < _chars[(int)CharDefs.Category.kPlayer].Length; ++i)
        {
            if (_chars[(int)CharDefs.Category.kPlayer][i].ID == id)
            {
                // The cast cannot fail, because Startup puts only DefPlayer objects in this
                // category.
                return _chars[(int)CharDefs.Category.kPlayer][i] as DefPlayer;
            }
        }

        return null;
    }

    public DefEnemy FindEnemy(int id)
    {
        for (int i = 0; i < _chars[(int)CharDefs.Category.kEnemy].Length; ++i)
        {
            if (_chars[(int)CharDefs.Category.kEnemy][i].ID == id)
            {
                return _chars[(int)CharDefs.Category.kEnemy][i] as DefEnemy;
            }
        }

        return null;
    }

    public DefNPC FindNPC(int id)
    {
        for (int i = 0; i < _chars[(int)CharDefs.Category.kNPC].Length; ++i)
        {
            if (_chars[(int)CharDefs.Category.kNPC][i].ID == id)
            {
                return _chars[(int)CharDefs.Category.kNPC][i] as DefNPC;
            }
        }
        
        return null;
    }

    /// <summary>
    /// The category is used directly as an index, so values outside 0 to 2 throw; null is returned
    /// when no ID matches.
    /// </summary>
    public DefChar Find(int category, int id)
    {
        for (int i = 0; i < _chars[category].Length; ++i)
        {
            if (_chars[category][i].ID == id)
            {
                return _chars[category][i];
            }
        }

        return null;
    }

    public DefChar Find(CharDefs.Category category, int id)
	{
		return Find((int)category, id);
	}

    public int GetCount(CharDefs.Category category)
    {
        return _chars[(int)category].Length;
    }

    public DefChar Get(CharDefs.Category category, int index)
    {
        return _chars[(int)category][index];
    }
}
