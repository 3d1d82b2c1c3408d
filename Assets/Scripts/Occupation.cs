/*
 * One occupation definition read line by line: an id, three localized names, then a base Ability
 * block and a per-level increase block. Load returns false at the first missing field, and Name
 * returns the entry for the current language.
 */
using UnityEngine;
using System.IO;

public class Occupation

{
	int _id;
	string[] _names = new string[3];
	
	Ability _basis = new Ability();
	Ability _incPerLevel = new Ability();
	
	public int ID				{ get { return _id; } }
	public string[] Names		{ get { return _names; } }
	public string Name			{ get { return _names[(int)LangSettings.Current]; } }
	public Ability Basis		{ get { return _basis; } }
	public Ability IncPerLevel	{ get { return _incPerLevel; } }

	public bool Load(TextReader reader)
	{
		if (!AppHelper.DoesHaveMoreData(reader, "Occupation::_id"))
			return false;
		_id = int.Parse(reader.ReadLine());
		for (int i = 0; i < _names.Length; i++)
		{
			if (!AppHelper.DoesHaveMoreData(reader, "Occupation::_names"))
				return false;
			_names[i] = reader.ReadLine();
		}

		if (!_basis.Load(reader))
			return false;
		return _incPerLevel.Load(reader);
	}
}
