/*
 * Sets the name of a character's base animation and, unless the cutscene is skipped, starts that
 * animation right away.
 */
using System.IO;
using UnityEngine;

public class CSChangeBaseAni : CSObject {
	string			_aniName;
	public CSChangeBaseAni() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSChangeBaseAni::_aniName")) {
			return false;
		}
		this._aniName		= reader.ReadLine();
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		CharInfo charInfo	= CharCon.Instance.Find(_objID) ;
		if(null == charInfo) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
			return false;
		}
		// This is assigned before the skip check, so a skipped cutscene still leaves the character
		// with the new base animation.
		charInfo.VehicleController.AniController.BaseAniName	= this._aniName;
		if(false == bSkip) {
			charInfo.VehicleController.AniController.SetAnimation(this._aniName);
		}
		base.OnStart(bSkip);
		return true ;
	}
}
