/*
 * Plays a named animation on the character found by _objID as one cutscene step, and keeps the
 * step running until that animation stops playing as a non-looping clip. If _bNoWait is set, the
 * step ends on its first update instead.
 */
using System.IO;
using UnityEngine;

public class CSAnimation : CSObject {
	string				_aniName;
	bool				_bNoWait;
	VehicleController	_controller;

	public CSAnimation() {
	}

	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSAnimation::_aniName")) {
			return false;
		}
		_aniName		= reader.ReadLine();
		if(false == AppHelper.DoesHaveMoreData(reader, "CSAnimation::_bNoWait")) {
			return false;
		}
		// bool.Parse accepts only True or False, in any letter case; any other text throws.
		_bNoWait		= bool.Parse(reader.ReadLine());
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			CharInfo	charInfo	= CharCon.Instance.Find(_objID) ;
			if(null == charInfo) {
				Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
				return false;
			}
			this._controller	= charInfo.VehicleController ;
			this._controller.AniController.SetAnimation(_aniName);
		}
		base.OnStart(bSkip);
		return true ;
	}

	public override bool OnUpdate() {
		// With _bNoWait true the step finishes on the first update while the animation keeps
		// playing.
		if(false == this._controller.AniController.IsPlayingNoLoop() || true == _bNoWait) {
			_bCompleted = true;
		}
		return _bCompleted;
	}
}
