/*
 * Defines the shared character base. CharDefs names the three categories, and DefChar reads a
 * character's ID, three names and resource name from a definitions reader. LoadResource and
 * ReleaseResource form a reference-counted pair, and when the count reaches zero all cached
 * textures and the prefab are dropped. Instantiate clones the prefab only while a subclass has
 * loaded it.
 */
using UnityEngine;
using System.IO;

public static class CharDefs
{
    /// <summary>
    /// Display strings in the same order as Category values 0 to 2.
    /// </summary>
    public static readonly string[] CATEGORIES = { "Player", "Enemy", "NPC" };

    public enum Category
    {
        kPlayer = 0,
        kEnemy = 1,
        kNPC = 2,
        kLength = 3
    };
}

public class DefChar {
	private int _id;
    public int ID { get { return _id; } }

    // 캐릭터의 이름
    private string[] _names = new string[3];
    public string[] Names { get { return _names; } }
    /// <summary>
    /// Indexed by the current language setting's numeric value, which must be 0, 1 or 2 to fit the
    /// three names.
    /// </summary>
    public string Name { get { return _names[(int)LangSettings.Current]; } }  

    // 캐릭터 프리팹의 이름
	private string _resourceName;
    public string ResourceName { get { return _resourceName; } }

    // 캐릭터의 프로필 이미지
    private Texture2D _largeFace;
    public Texture2D LargeFace
    {
        get
        {
            if (_largeFace == null)
            {
                // For one specific resource name, while ImmortalCon.IsEdwardDevil holds, the
                // variant with the EX suffix is loaded instead; the folder also depends on the
                // current resolution name.
                string edwardName = (_resourceName == "Edgar1") && ImmortalCon.IsEdwardDevil ? _resourceName + "EX" : _resourceName;
                _largeFace = Resources.Load("Textures/LargeFaces/" + ControlTower.Instance.ResolutionName + "/" + edwardName) as Texture2D;
                if (_largeFace == null)
                {
                    Debug.Log("Failed: _largeFace = Resources.Load(Textures/LargeFaces/" + ControlTower.Instance.ResolutionName + "/" + edwardName + ") as Texture2D");
                    // A failed load returns null and leaves the cache empty, so the next access
                    // tries again.
                    return null;
                }
            }
            return _largeFace;
        }
    }
    private Texture2D _mediumFace;
    public Texture2D MediumFace { get { return _mediumFace; } }
    private Texture2D _smallFace;
    public Texture2D SmallFace { get { return _smallFace; } }

    private int _refCount;
    
    protected GameObject _prefab;

    public DefChar()
    {
    }

    public virtual bool Load(TextReader reader)
    {
        if (!AppHelper.DoesHaveMoreData(reader, "DefChar::_id"))
        {
            return false;
        }
        _id = int.Parse(reader.ReadLine());

        for (int i = 0; i < _names.Length; ++i)
        {
            if (!AppHelper.DoesHaveMoreData(reader, "DefChar::_names[" + i + "]"))
            {
                return false;
            }
            _names[i] = reader.ReadLine();
        }

        if (!AppHelper.DoesHaveMoreData(reader, "DefChar::_resourceName"))
        {
            return false;
        }
        _resourceName = reader.ReadLine();

        return true;
    }

    public virtual bool LoadResource()
    {
        // 리소스의 중복 문제를 방지할 필요가 있음.
        _refCount++;

        //Small Face
        string edwardName = (_resourceName == "Edgar1") && ImmortalCon.IsEdwardDevil ? _resourceName + "EX" : _resourceName;
        // Only the small face loads here; the large face loads on first access to LargeFace.
        if (_smallFace == null)
        {
            _smallFace = Resources.Load("Textures/SmallFaces/" + ControlTower.Instance.ResolutionName + "/" + edwardName) as Texture2D;
        }
        
        return true;
    }

    public void ReleaseResource()
    {
        // 레퍼런스가 0이하면 리소스 번호 초기화
        _refCount--;
        // For example, two LoadResource calls followed by two releases keep the assets until the
        // second release; the count is clamped to 0 so extra releases never leave it negative.
        if (_refCount <= 0)
        {
            _prefab = null;
            _largeFace = null;
            _mediumFace = null;
            _smallFace = null;
            _refCount = 0;
        }
    }

    public GameObject Instantiate()
    {
        if (_prefab != null)
        {
            return GameObject.Instantiate(_prefab) as GameObject;
        }
        else
        {
            return null;
        }
    }
}
