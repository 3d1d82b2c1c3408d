/*
 * Reads one defeat condition from line-based text: a category line, then an integer line whose
 * meaning depends on the category. Condition, Value, PlayerID and RoundLimit all return that same
 * stored integer.
 */
using UnityEngine;
using System.IO;

public class BILoseCondition {
	public enum Category {
		kAnnihilation,
		kLostSpecificUnit,
		kRoundLimit
	}
	Category _category;
	int _value;

	public Category Condition { get { return _category; } }
	public int Value { get { return _value; } }
	public int PlayerID { get { return _value; } }
	public int RoundLimit { get { return _value; } }

	public bool Load(StringReader reader, BIMustHave mustHave) {
		if (!AppHelper.DoesHaveMoreData(reader, "BILoseCondition::_category")) {
			return false;
		}
		_category = (Category)int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "BILoseCondition::_value")) {
			return false;
		}
		_value = int.Parse(reader.ReadLine());
		// For this category the file stores a must-have slot index, which is replaced here by that
		// slot's character ID.
		if (_category == Category.kLostSpecificUnit) {
			_value = mustHave[_value].DefChar.ID;
		}
		return true;
	}
}
