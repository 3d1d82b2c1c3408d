/*
 * Turns one character (_objID) to face another (_targetObjID), at once when skipping and gradually
 * otherwise. The step completes when the viewer stops rotating. Both characters must exist, or the
 * step fails at start.
 */
using System.IO;
using UnityEngine;

public class CSLookAtChar : CSObject {
	int					_targetObjID;
	VehicleController	_controller ;
	public CSLookAtChar() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSLookAtChar::_targetObjID")) {
			return false;
		}
		this._targetObjID	= int.Parse(reader.ReadLine());
		return true;
	}
	public override bool OnStart(bool bSkip) {
		CharInfo viewerInfo	= CharCon.Instance.Find(this._objID) ;
		if(null == viewerInfo) {
			Debug.Log("Failed: viewer = CharCon.Instance.Find(" + this._objID + ")");
			return false;
		}
		// Cached here so that OnUpdate can poll IsRotating without looking the character up again.
		this._controller	= viewerInfo.VehicleController ;
		CharInfo	targetInfo	= CharCon.Instance.Find(this._targetObjID);
		if(null == targetInfo) {
			Debug.Log("Failed: target = CharCon.Instance.Find(" + this._targetObjID + ")");
			return false;
		}
		Vector3	lookAtTargetPos	= targetInfo.VehicleController.Transform.position;
		// The target's height is replaced with the viewer's, so the facing direction stays
		// horizontal.
		lookAtTargetPos.y		= this._controller.Transform.position.y;
		if(bSkip) {
			this._controller.ChangeDirImmediately(lookAtTargetPos);
		} else {
			this._controller.ChangeDir(lookAtTargetPos);
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return _bCompleted = (false == this._controller.IsRotating);
	}
}
