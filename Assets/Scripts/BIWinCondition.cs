/*
 * Reads one victory condition from line-based text as four integer lines: category, a value whose
 * meaning depends on the category, and a target cell x and y. The x and y lines are read for every
 * category, so each record has the same four-line layout.
 */
using UnityEngine;
using System.IO;

public class BIWinCondition {
	public enum Category {
		kKillThemAll,
		kKillSpecificUnit,
		kMoveTo,
		kMoveSpecificUnitTo,
		kRoundLimit
	}
	Category _category;
	int _value;
	Position _movePos;

	public Category Condition { get { return _category; } }
	public int Value { get { return _value; } }
	public int EnemyObjID { get { return _value; } }
	public int MustHavePlayerIndex { get { return _value; } }
	public int RoundLimit { get { return _value; } }
	public Position MovePos { get { return _movePos; } }

	public bool Load(StringReader reader, BIMustHave mustHave) {
		if (!AppHelper.DoesHaveMoreData(reader, "BIWinCondition::_category")) {
			return false;
		}
		_category = (Category)int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "BIWinCondition::_value")) {
			return false;
		}
		_value = int.Parse(reader.ReadLine());
		// For this category the value arrives as a must-have slot index and is replaced by that
		// character's ID, so MustHavePlayerIndex then returns the ID.
		if (_category == Category.kMoveSpecificUnitTo) {
			_value = mustHave[_value].DefChar.ID;
		}
		if (!AppHelper.DoesHaveMoreData(reader, "BIWinCondition::_movePos.x")) {
			return false;
		}
		_movePos.x = int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "BIWinCondition::_movePos.y")) {
			return false;
		}
		_movePos.y = int.Parse(reader.ReadLine());
		return true;
	}
}
