/*
 * A cutscene step that, while loading, creates its character from a category line and a character
 * ID line and then hides it. Starting the step shows the character on the loaded cell and, for a
 * Player, turns its weapon off; the step completes on its first update.
 */
using UnityEngine;
using System.IO;

public class CSPlacement : CSPos {
	/*
	 * Placement 1 38 6 0 0
	 */
	CharDefs.Category _charCategory;
	CharInfo _charInfo;

	public override bool Load(StringReader reader) {
		if (!base.Load(reader)) {
			return false;
		}

		if (!AppHelper.DoesHaveMoreData(reader, "CSPlacement::_charCategory")) {
			return false;
		}
		_charCategory = (CharDefs.Category)int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "CSPlacement::charID")) {
			return false;
		}
		int charID = int.Parse(reader.ReadLine());

		_charInfo = CharCon.Instance.Add(_charCategory, charID, _objID);
		if (_charInfo == null) {
			Debug.Log("Failed: _charInfo = CharCon.Instance.Add(" + _charCategory + ", " + charID + ", " + _objID + ")");
			return false;
		}
		// The character stays hidden from load time until OnStart runs, so placed characters do
		// not appear before their step.
		_charInfo.VehicleController.gameObject.SetActive(false);

		return true;
	}

	public override bool OnStart(bool bSkip) {
		_charInfo.VehicleController.gameObject.SetActive(true);
		_charInfo.VehicleController.Move(_pos.x, _pos.y);
		Player player = _charInfo as Player;
		if (player != null) {
			player.EnableWeapon(false);
		}
		base.OnStart(bSkip);
		return true;
	}

	public override bool OnUpdate() {
		return _bCompleted = true;
	}
}
