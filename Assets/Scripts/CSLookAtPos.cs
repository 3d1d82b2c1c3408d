/*
 * Turns the character found by _objID toward the centre of tile _pos, at once when skipping, and
 * finishes when IsRotating turns false.
 */
using UnityEngine;

public class CSLookAtPos : CSPos {
	VehicleController	_controller ;
	public CSLookAtPos() {
	}
	public override bool OnStart(bool bSkip) {
		CharInfo charInfo	= CharCon.Instance.Find(_objID) ;
		if(null == charInfo) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
			return false;
		}
		this._controller	= charInfo.VehicleController ;
		// Tile (2, 4) gives (2.5, viewer y, 4.5); using the viewer's own height keeps the turn
		// horizontal.
		Vector3	lookAtTargetPos	= new Vector3(_pos.x + 0.5f, this._controller.Transform.position.y, _pos.y + 0.5f);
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
