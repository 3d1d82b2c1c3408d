/*
 * Either fades the screen out, or removes any loading tip, switches the camera to cinema mode and
 * fades in. OnUpdate then polls the fade controller for the matching end state.
 */
using System.IO;
using UnityEngine;

public class CSFadeInOut : CSInfo {
	bool	_bFadeOut;
	public CSFadeInOut() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSFadeInOut::_bFadeOut")) {
			return false;
		}
		_bFadeOut		= bool.Parse(reader.ReadLine());
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			if(true == _bFadeOut) {
				FIOController.Instance.FadeOut();
			} else {
				// LoadingTipController.Instance can be null when no tip exists, so it is checked
				// before Destroy.
				if(null != LoadingTipController.Instance) {
					LoadingTipController.Instance.Destroy();
				}
				CameraController.Instance.SetCinema();
				FIOController.Instance.FadeIn();
			}
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		if(true == _bFadeOut) {
			_bCompleted	= FIOController.Instance.IsFadeOutCompleted();
		} else {
			_bCompleted	= FIOController.Instance.IsFadeIn();
		}
		return _bCompleted;
	}
}
