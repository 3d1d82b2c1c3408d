/*
 * Copies a loaded flag into ImmortalCon.IsEdwardDevil when the step starts, whether or not the
 * cutscene is being skipped.
 */
using System.IO;
using UnityEngine;

public class CSDevilEdward : CSInfo {
	
	bool	_bDevil;

	public CSDevilEdward() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSDevilEdward::_bDevil")) {
			return false;
		}
		_bDevil		= bool.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		ImmortalCon.IsEdwardDevil	= _bDevil ;
		base.OnStart(bSkip);
		return true ;
	}
}
