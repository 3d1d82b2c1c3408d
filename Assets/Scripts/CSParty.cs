/*
 * Makes the player found by _objID join or leave the party at a given level. Any equipped
 * accessory is returned to AccessoryCon and unequipped. A join or leave notice is shown unless the
 * cutscene is skipped, and OnUpdate waits for that notice to close.
 */
using System.IO;
using UnityEngine;

public class CSParty : CSObject {
	bool	_bJoin; //true==Join, false==Leave
	int		_level;
	
	public CSParty() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSParty::_bJoin")) {
			return false;
		}
		_bJoin		= bool.Parse(reader.ReadLine());

		if(false == AppHelper.DoesHaveMoreData(reader, "CSParty::_level")) {
			return false;
		}
		_level		= int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		Player		p	= CharCon.Instance.Find(_objID) as Player;
		if(null == p) {
			Debug.Log("Failed: player = CharCon.Instance.Find(" + _objID + ") as Player");
			return false;
		}
		p.IsPartyMember	= _bJoin;
		// This is absolute: the level is set to _level rather than added to it.
		p.Level			= _level;
		if(null != p.ItemAccessory) {
			// If returning the accessory fails, the step stops and the accessory stays equipped.
			if(false == AccessoryCon.Instance.Add(p.ItemAccessory.ID, -1, false)) {
				return false;
			}
			p.LoadAccessory(null);
		}
		// The notice appears only when FindByID returns a value above zero for this character's
		// ID.
		if(Players.Instance.FindByID(p.DefChar.ID) > 0
		   && false == bSkip) {
			PartyNoticeController.Instance.Show(p.DefPlayer.SmallFace
												, p.DefPlayer.Name
												, _bJoin);
		}
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return _bCompleted = (false == PartyNoticeController.Instance.IsPresent) ;
	}
}
