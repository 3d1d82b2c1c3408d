// 1. namespace

using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class AccessoryCon
{
    // 2. public
    // 2.1. class (struct) 

	public class AccessoryInfo
	{
		public int ownerID;
		public int itemID;
		public AccessoryInfo(int ownerID, int itemID)
		{
			this.ownerID = ownerID;
			this.itemID = itemID;
		}

	};

    // 3. private

    // 3.2. variables

    private             bool                                    _bInitialized = false;

    /// <summary>
    /// Null until Startup runs, and every other member dereferences it, so Startup must be called
    /// first.
    /// </summary>
    private             List<AccessoryInfo>                     _accessories;

    // 3.3. constructor/destructor

    private AccessoryCon() { }

    /// <summary>
    /// Created at type initialization. The private constructor makes this the only instance.
    /// </summary>
    private static          AccessoryCon                        _instance = new AccessoryCon();

    // 4. public

    // 4.1. property

                     // 패턴 3 : 싱글톤
    public static AccessoryCon                                  Instance { get { return _instance; } }

    public bool IsInitialized { get { return _bInitialized; } }

    public int Count { get { return _accessories.Count; } }

    public AccessoryInfo this[int i] { get { return _accessories[i]; } }

    // 4.2 member functions

    // 초기화 함수
    public bool Startup()
    {
        if (_bInitialized == false)
        {
            // AccessoryCount only sets the initial capacity; the list can still grow beyond it.
            _accessories = new List<AccessoryInfo>(DefItemCon.Instance.AccessoryCount);
            if (_accessories == null)
            {
                Debug.Log("Failed: _accessories = new List<AccessoryInfo>(" + DefItemCon.Instance.AccessoryCount + ")");
                return false;
            }

            // Later calls return true without recreating the list, so existing entries survive.
            _bInitialized = true;
        }
        return true;
    }

    public AccessoryInfo Find(int itemID)
    {
        // Linear search by itemID that returns the first match, or null when there is none.
        foreach(AccessoryInfo accessory in _accessories)
        {
            if (accessory.itemID == itemID)
            {
                return accessory;
            }
        }

        return null;
    }

    public bool Add(int itemID, int ownerID, bool bLoadResource)
    {
        // An item already present keeps its single entry and only gets the new owner. For example,
        // Add(5, 1, ...) followed by Add(5, 2, ...) leaves one entry with ownerID 2.
        AccessoryInfo accessory = Find(itemID);
        if (accessory != null)
        {
            accessory.ownerID = ownerID;
        }
        else
        {
            accessory = new AccessoryInfo(ownerID, itemID);
            if (accessory == null)
            {
                Debug.Log("Failed: accessory = new AccessoryInfo(" + ownerID + ", " + itemID + ")");
                return false;
            }
            _accessories.Add(accessory);
        }

        // When the item definition is missing, this only logs and still returns true. Only a
        // failing LoadResource returns false, and the entry stays in the list in both cases.
        if (bLoadResource == true)
        {
            DefItem defItem = DefItemCon.Instance.Find(itemID);
            if (defItem == null)
            {
                Debug.Log("Could not find an item: " + itemID);
            }
            else if (defItem.LoadResource() == false)
            {
                return false;
            }
        }
        return true;
    }

    public Texture GetTexture(int index)
    {
        // index is a list position, not an item ID. The result is null when the definition is
        // missing or its Resource is not a Texture.
        DefItem defItem = DefItemCon.Instance.Find(_accessories[index].itemID);
        if (defItem == null)
        {
            Debug.Log("Could not find an item: " + _accessories[index].itemID);
            return null;
        }
        return defItem.Resource as Texture;
    }

    public int GetOwnerID(int index)
    {
        return _accessories[index].ownerID;
    }

    public DefItem GetItem(int index)
    {
        return DefItemCon.Instance.Find(_accessories[index].itemID);
    }
    
    // 모든 리소스 로딩하기
    public bool LoadAllResources()
    {
        // Stops at the first LoadResource failure, leaving the earlier entries' resources loaded.
        // Entries without a definition are skipped.
        foreach (AccessoryInfo accessory in _accessories)
        {
            DefItem defItem = DefItemCon.Instance.Find(accessory.itemID);
            if (defItem != null)
            {
                if (defItem.LoadResource() == false)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // 모든 리소스 릴리즈
    public void ReleaseAllResources()
    {
        foreach (AccessoryInfo accessory in _accessories)
        {
            DefItem defItem = DefItemCon.Instance.Find(accessory.itemID);
            if (defItem != null)
            {
                defItem.ReleaseResource();
            }
        }
    }

    public void Clear()
    {
        // Releases each entry's resource the same way ReleaseAllResources does, then empties the
        // list.
        foreach (AccessoryInfo accessory in _accessories)
        {
            DefItem defItem = DefItemCon.Instance.Find(accessory.itemID);
            if (defItem != null)
            {
                defItem.ReleaseResource();
            }
        }

        _accessories.Clear();
    }

    // 세이브 파일에 데이터를 기록함
    // AppData.cs의 AppData::Save()에서 호출해준다.
    public void Save(StreamWriter writer)
    {
        // Layout is the count line, then an ownerID line and an itemID line per entry. Check and
        // Load consume exactly this order.
        writer.WriteLine(_accessories.Count);

        foreach (AccessoryInfo accessory in _accessories)
        {
            writer.WriteLine(accessory.ownerID);
            writer.WriteLine(accessory.itemID);
        }
    }

    // 세이브 파일에서 부수적인 데이터를 읽기
    // AppData.cs의 AppData::Load()에서 호출해준다.
    public bool Check(StreamReader reader)
    {
        // Consumes the accessory block without storing anything, so the reader ends up past it. It
        // returns false at the first missing line, and a non-integer count makes int.Parse throw.
        if (AppHelper.DoesHaveMoreData(reader, "AccessoryCon::count") == false) return false;
        int count = int.Parse(reader.ReadLine());
        for (int i = 0; i < count; i++)
        {
            if (AppHelper.DoesHaveMoreData(reader, "AccessoryCon::ownerID" + i) == false) return false;
            reader.ReadLine();
            if (AppHelper.DoesHaveMoreData(reader, "AccessoryCon::itemID" + i) == false) return false;
            reader.ReadLine();
        }
        return true;
    }

    // 세이브 파일에서 데이터를 읽기
    // AppData.cs의 AppData::Load()에서 호출해준다.
    public bool Load(StreamReader reader)
    {
        // Unlike Check, this does not test for data ahead, so a missing or non-integer line makes
        // int.Parse throw. Add is called without loading resources, and duplicate item IDs in the
        // file collapse into one entry.
        _accessories.Clear();

        int count = int.Parse(reader.ReadLine());

        for (int i = 0; i < count; i++)
        {
            int ownerID = int.Parse(reader.ReadLine());
            int itemID = int.Parse(reader.ReadLine());
            if (Add(itemID, ownerID, false) == false)
            {
                return false;
            }
        }

        return true;
    }
}
