/*
 * Shows or hides a character's game object and its shadow together. When a player is shown without
 * _bShowWeapon, that player's weapon is also disabled.
 */
using System.IO;
using UnityEngine;

public class CSHide : CSObject {
	bool	_bHide;
	bool	_bShowWeapon;
	public CSHide() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSWhiteFadeInOut::_bHide")) {
			return false;
		}
		_bHide			= bool.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSWhiteFadeInOut::_bShowWeapon")) {
			return false;
		}
		this._bShowWeapon	= bool.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		CharInfo	charInfo	= CharCon.Instance.Find(_objID);
		if(null == charInfo) {
			Debug.Log("Failed: charInfo = CharCon.Instance.Find(" + _objID + ")");
			return false;
		}
		charInfo.VehicleController.gameObject.SetActive(!this._bHide);
		charInfo.VehicleController.Shadow.Show(!this._bHide);
		// Only a Player has a weapon to toggle; for other characters the cast gives null and this
		// block is skipped.
		Player	p	= charInfo as Player;
		if(null != p) {
			if(false == this._bHide) {
				// A true _bShowWeapon leaves the weapon state as it was; it does not enable the
				// weapon.
				if(false == this._bShowWeapon) {
					p.EnableWeapon(false);
				}
			}
		}
		base.OnStart(bSkip);
		return true ;
	}
}
