/*
 * Turns the character found by _objID to a stored direction, at once when skipping and gradually
 * otherwise. OnStart caches the vehicle controller so that OnUpdate can poll IsRotating and finish
 * when the turn ends.
 */
using System.IO;
using UnityEngine;

public class CSCharRotation : CSObject {
	DirDefs.CharDir		_dir;
	VehicleController	_controller ;
	public CSCharRotation() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSCharRotation::_dir")) {
			return false;
		}
		// Cast with no range check, so any integer becomes a DirDefs.CharDir value.
		this._dir		= (DirDefs.CharDir) int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		CharInfo charInfo	= CharCon.Instance.Find(this._objID) ;
		if(null == charInfo) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + this._objID + ")");
			return false;
		}
		this._controller	= charInfo.VehicleController ;
		if(bSkip) {
			this._controller.ChangeDirImmediately(this._dir);
		} else {
			this._controller.ChangeDir(this._dir);
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return _bCompleted = (false == this._controller.IsRotating);
	}
}
