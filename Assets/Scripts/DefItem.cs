/*
 * Holds one item definition read from a line-based text stream. The fields are an id, three
 * localized names, a category, a resource path, level and occupation limits, an icon index and an
 * Ability change block. Load reads them in that fixed order, one per line, checks DoesHaveMoreData
 * before each, and returns false at the first missing field. LoadResource later loads the prefab
 * or texture through Resources, splitting dual weapons into R and L variants, and ReleaseResource
 * drops those references. GetAbilityString formats the positive ability changes for display.
 */
using UnityEngine;
using System.IO;

public class DefItem
{
	public enum Category
	{
		kWeapon = 0,
		kArmor,
		kAccessory,
		kDualWeapon,
		/// <summary>
		/// kLength is the number of categories, not a real category.
		/// </summary>
		kLength,
	}

	int _id;
	/// <summary>
	/// One name per language, picked by LangSettings.Current in Name.
	/// </summary>
	string[] _names = new string[3];
	Category _category;
	string _resourcePath;
	Object _resource;
	Object _subResource;
	Ability _change = new Ability();
	int _levelLimit, _occupationLimitMask, _iconIndex;
	
	public int ID					{ get { return _id; } }
	public string[] Names			{ get { return _names; } }
	public string Name				{ get { return _names[(int)LangSettings.Current]; } }
	public Category ItemCategory	{ get { return _category; } }
	public Object Resource			{ get { return _resource; } }
	public Object SubResource		{ get { return _subResource; } }
	public Ability Change			{ get { return _change; } }
	public int LevelLimit			{ get { return _levelLimit; } }
	public int OccupationLimitMask	{ get { return _occupationLimitMask; } }
	public int IconIndex			{ get { return _iconIndex; } }

	public bool Load(TextReader reader)
	{
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_id"))
			return false;
		// Numeric fields go through int.Parse, which throws on a line that is not an integer.
		_id = int.Parse(reader.ReadLine());
		
		for (int i = 0; i < _names.Length; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_names[" + i + "]"))
				return false;
			_names[i] = reader.ReadLine();
		}
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_category"))
			return false;
		_category = (Category)int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_resourceName"))
			return false;

		// Armor's resource line is read and discarded, leaving _resourcePath null so LoadResource
		// loads nothing for it. Accessory textures come from the folder of the current resolution
		// tier, so ControlTower.Instance must exist.
		if (_category == Category.kWeapon || _category == Category.kDualWeapon)
			_resourcePath = "Prefabs/Items/Weapons/" + reader.ReadLine();
		else if (_category == Category.kAccessory)
			_resourcePath = "Textures/Accessories/" + ControlTower.Instance.ResolutionName + "/" + reader.ReadLine();
		else
			reader.ReadLine();
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_levelLimit"))
			return false;
		_levelLimit = int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_occupationLimitMask"))
			return false;
		_occupationLimitMask = int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "DefItem::_iconIndex"))
			return false;
		_iconIndex = int.Parse(reader.ReadLine());
		// The Ability block follows the icon index in the stream, and its result becomes Load's
		// result.
		return _change.Load(reader);
	}

	public bool LoadResource()
	{
		if (_resourcePath != null)
		{
			// Loaded only once; later calls reuse the object until ReleaseResource.
			if (_resource == null)
			{
				string path = _resourcePath;
				// Example: a path ending in "X" loads "XR" as the main resource and "XL" as the
				// sub resource.
				if (_category == Category.kDualWeapon) path = _resourcePath + "R";
				_resource = Resources.Load(path);
				if (_resource == null)
				{
					Debug.Log("Failed: _resource = Resources.Load(" + path + ")");
					return false;
				}
			}
			if (_subResource == null && _category == Category.kDualWeapon)
			{
				_subResource = Resources.Load(_resourcePath + "L");
				if (_subResource == null)
				{
					Debug.Log("Failed: _subResource = Resources.Load(" + _resourcePath + "L)");
					return false;
				}
			}
		}
		return true;
	}
	
	public void ReleaseResource()
	{
		_resource = null;
		_subResource = null;
	}
	
	public string GetAbilityString()
	{
		bool found = false;
		string result = string.Empty;
		
		for (int i = 0; i < Ability.ShortKindName.Length; i++)
		{
			// Only positive changes are listed; for example two kinds with +5 and +2 give
			// "A+5/B+2", using each kind's short name.
			if (_change[i] > 0)
			{
				if (!found)
				{
					result += (Ability.ShortKindName[i] + "+" + _change[i]);
					found = true;
				}
				else
					result += ("/" + Ability.ShortKindName[i] + "+" + _change[i]);
			}
		}
		// A dash is shown when no change is positive.
		if (result == string.Empty) result = "-";
		return result;
	}
}
