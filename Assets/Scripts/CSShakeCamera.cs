/*
 * Starts or stops camera shake. A zero _time turns shaking on with no set end and finishes at
 * once. A positive _time shakes for that long and waits until shaking stops. A false _bShake stops
 * shaking and finishes at once.
 */
using System.IO;
using UnityEngine;

public class CSShakeCamera : CSInfo {
	bool	_bShake;
	float	_time;
	float	_destTime;

	public CSShakeCamera() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSShakeCamera::_bShake")) {
			return false;
		}
		_bShake		= bool.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSShakeCamera::_time")) {
			return false;
		}
		_time		= float.Parse(reader.ReadLine());
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			if(true == _bShake) {
				// This is an exact float comparison, so only a line that parses to exactly 0 takes
				// this path.
				if(0.0f == _time) {
					CameraController.Instance.IsShaking	= true ;
				} else {
					CameraController.Instance.SetShakeWhile(this._time);
				}
			} else {
				CameraController.Instance.IsShaking	= false ;
			}
		}
		base.OnStart(bSkip);
		return true ;
	}

	public override bool OnUpdate() {
		// In both of these cases the step does not wait for the shake to end.
		if(false == this._bShake || 0 == this._time) {
			this._bCompleted	= true ;
		} 
		else if(false == CameraController.Instance.IsShaking) {
			this._bCompleted	= true ;
		}
		return this._bCompleted;
	}
}
