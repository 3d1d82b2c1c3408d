/*
 * A cutscene step that turns the loaded character toward the cell read by CSPos and walks or runs
 * it there at the loaded speed, then can switch to a named animation on arrival. OnStart finds the
 * character's vehicle; if that vehicle is already moving, the move is deferred until OnUpdate sees
 * it stop. When skipped, the vehicle turns and is placed on the cell at once, with no run or walk
 * animation.
 */
using UnityEngine;
using System.IO;

public class CSMove : CSPos {
	float _speed;
	bool _bRun;
	string _aniName;

	VehicleController _controller;
	bool _bMoving;
	
	private void SetMove(bool bSkip) {
		// Cell centres lie at +0.5, and y is replaced with the vehicle's own height so that the
		// turn stays horizontal.
		Vector3 lookAtPos = new Vector3(_pos.x + 0.5F, 0, _pos.y + 0.5F);
		lookAtPos.y = _controller.Transform.position.y;
		if (bSkip) {
			_controller.ChangeDirImmediately(lookAtPos);
			_controller.Move(_pos.x, _pos.y);
		} else {
			_controller.ChangeDir(lookAtPos);
			_controller.SetTargetPos(new Vector3(_pos.x + 0.5F, 0, _pos.y + 0.5F), _bRun, _speed);
		}
		if (!bSkip) {
			if (_bRun) {
				_controller.AniController.SetAnimation("Run");
			} else {
				_controller.AniController.SetAnimation("Walk");
			}
		}
		_bMoving = true;
	}

	public override bool Load(StringReader reader) {
		if (!base.Load(reader)) {
			return false;
		}
		if (!AppHelper.DoesHaveMoreData(reader, "CSMove::_speed")) {
			return false;
		}
		_speed = float.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "CSMove::_bRun")) {
			return false;
		}
		_bRun = bool.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "CSMove::_aniName")) {
			return false;
		}
		_aniName = reader.ReadLine();
		return true;
	}

	public override bool OnStart(bool bSkip) {
		CharInfo charInfo = CharCon.Instance.Find(_objID);
		if (charInfo == null) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
			return false;
		}
		_controller = charInfo.VehicleController;
		if (!_controller.IsMoving) {
			SetMove(bSkip);
		}
		base.OnStart(bSkip);
		return true;
	}

	public override bool OnUpdate() {
		if (!_bMoving && !_controller.IsMoving) {
			SetMove(false);
		}
		if (_bMoving && !_controller.IsMoving) {
			// An empty animation line in the data leaves the run or walk animation playing after
			// arrival.
			if (_aniName != string.Empty) {
				_controller.AniController.SetAnimation(_aniName);
			}
			_bCompleted = true;
		}

		return _bCompleted;
	}
}
