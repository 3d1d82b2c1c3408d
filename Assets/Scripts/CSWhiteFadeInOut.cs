/*
 * Runs FIOController's white fade out or white fade in at _speed. Before fading in, it removes any
 * loading tip. OnUpdate then polls the fade controller until the matching end state is reached.
 */
using System.IO;
using UnityEngine;

public class CSWhiteFadeInOut : CSInfo {
	bool	_bFadeOut;
	float	_speed;

	public CSWhiteFadeInOut() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSWhiteFadeInOut::_bFadeOut")) {
			return false;
		}
		_bFadeOut		= bool.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSWhiteFadeInOut::_speed")) {
			return false;
		}
		// float.Parse uses the current culture, so whether the decimal separator is a point or a
		// comma depends on the device locale.
		_speed			= float.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			if(true == _bFadeOut) {
				FIOController.Instance.WhiteFadeOut(this._speed);
			} else {
				// LoadingTipController.Instance can be null when no tip exists, so it is checked
				// before Destroy.
				if(null != LoadingTipController.Instance) {
					LoadingTipController.Instance.Destroy();
				}
				FIOController.Instance.WhiteFadeIn(this._speed);
			}
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		if(true == this._bFadeOut) {
			// This reads the same completion checks as CSFadeInOut, so either kind of fade ends on
			// the controller's shared state.
			this._bCompleted	= FIOController.Instance.IsFadeOutCompleted();
		} else {
			this._bCompleted	= FIOController.Instance.IsFadeIn();
		}
		return this._bCompleted;
	}
}
