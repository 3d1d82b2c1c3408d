/*
 * Draws or stows the weapon of the player found by _objID. When not skipping, OnStart plays the
 * CBOn or CBOff transition, sets the matching base idle animation, and schedules the weapon toggle
 * _frame frames later. OnUpdate flips the weapon once that time passes and finishes when the
 * transition animation has stopped.
 */
using System.IO;
using UnityEngine;

public class CSLoadWeapon : CSObject {
	bool	_bLoad ;
	int		_frame ;
	Player	_player;
	float	_changeTime;
	bool	_bChanged;
	public CSLoadWeapon() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSLoadWeapon::_bLoad")) {
			return false;
		}
		this._bLoad		= bool.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSLoadWeapon::_frame")) {
			return false;
		}
		this._frame		= int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		this._player	= (CharCon.Instance.Find(this._objID) as Player);
		if(null == this._player) {
			Debug.Log("Failed: _player = CharCon.Instance.Find(" + this._objID + ") as Player");
			return false;
		}
		// This only logs; the step continues even when the player has no weapon.
		if(null == this._player.ItemWeapon) {
			Debug.Log("Player(" + this._player.DefPlayer.Name + ") doesn't have any weapon.");
		}
		if(true == bSkip) {
			// On this path _changeTime stays 0, so the first OnUpdate calls EnableWeapon again and
			// can finish at once.
			_player.EnableWeapon(this._bLoad);
		} else {
			if(true == this._bLoad) {
				this._player.Controller.AniController.SetAnimation("CBOn", "CBIdle");
				this._player.Controller.AniController.BaseAniName	= "CBIdle";
			} else {
				this._player.Controller.AniController.SetAnimation("CBOff", "Idle");
				this._player.Controller.AniController.BaseAniName	= "Idle";
			}
			// Frames are converted at 0.033 s each, so a _frame of 30 toggles the weapon about
			// 0.99 s after the start.
			this._changeTime	= Time.time + this._frame * 0.033f ;
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		if(false == this._bChanged && Time.time >= this._changeTime) {
			this._player.EnableWeapon(this._bLoad);
			this._bChanged	= true ;
		}
		// Both conditions are needed, so the step waits for the toggle and also for the transition
		// animation to stop.
		return this._bCompleted	= (this._bChanged && false == this._player.Controller.AniController.IsPlayingNoLoop());
	}
}
