/*
 * Turns the camera to a stored direction, at once when the cutscene is skipped and smoothly
 * otherwise. The step completes once the camera no longer reports a direction change.
 */
using System.IO;
using UnityEngine;

public class CSCamRotation : CSInfo {
	DirDefs.CamDir	_dir;
	public CSCamRotation() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSCamRotation::_dir")) {
			return false;
		}
		// The integer is cast with no range check, so any number becomes a DirDefs.CamDir value.
		_dir		= (DirDefs.CamDir) int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(bSkip) {
			CameraController.Instance.ChangeCameraDirImmediatley(this._dir);
		} else {
			CameraController.Instance.ChangeCameraDir(this._dir);
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return this._bCompleted	= (false == CameraController.Instance.IsDirChanging);
	}
}
