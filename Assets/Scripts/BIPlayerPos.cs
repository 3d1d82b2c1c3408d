/*
 * Holds the starting facing and grid cell for six player slots, read as three integer lines per
 * slot: direction, x, then y. Load must run before GetDir or GetPosition, and an index outside 0
 * to 5 throws; OnDestroy drops both arrays.
 */
using UnityEngine;
using System.IO;

public class BIPlayerPos {

	DirDefs.CharDir[] _dirs;
	Position[] _positions;

	public bool Load(StringReader reader) {
		_dirs = new DirDefs.CharDir[6];
		if (_dirs == null) {
			Debug.Log("Failed: _dirs = new DirDefs.CharDir[6]");
			return false;
		}
		_positions = new Position[6];
		if (_positions == null) {
			Debug.Log("Failed: _positions = new Position[6]");
			return false;
		}

		// Reading stops at the first missing line, so later slots keep default values; a line that
		// is not a number throws from int.Parse.
		for (int i = 0; i < 6; i++) {
			if (!AppHelper.DoesHaveMoreData(reader, "BIPlayerPos::_dirs[" + i + "]")) {
				return false;
			}
			_dirs[i] = (DirDefs.CharDir)int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "BIPlayerPos::_positions[" + i + "].x")) {
				return false;
			}
			_positions[i].x = int.Parse(reader.ReadLine());
			if (!AppHelper.DoesHaveMoreData(reader, "BIPlayerPos::_positions[" + i + "].y")) {
				return false;
			}
			_positions[i].y = int.Parse(reader.ReadLine());
		}

		return true;
	}

	public DirDefs.CharDir GetDir(int index) {
		return _dirs[index];
	}

	public Position GetPosition(int index) {
		return _positions[index];
	}

	public void OnDestroy() {
		_dirs = null;
		_positions = null;
	}
}
