/*
 * Adds _levelUp to the level of the player found by _objID, also when the cutscene is skipped.
 */
using System.IO;
using UnityEngine;

public class CSLevelUp : CSObject {
	int		_levelUp;
	
	public CSLevelUp() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSLevelUp::_levelUp")) {
			return false;
		}
		_levelUp		= int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		Player		p	= CharCon.Instance.Find(_objID) as Player;
		if(null == p) {
			Debug.Log("Failed: player = CharCon.Instance.Find(" + _objID + ") as Player");
			return false;
		}
		// This is a relative change: level 5 with _levelUp 2 becomes 7, and a negative value
		// lowers the level.
		p.Level			+= _levelUp;
		base.OnStart(bSkip);
		return true ;
	}
}
