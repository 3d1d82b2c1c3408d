/*
 * Stores the loaded integer in ImmortalCon.NextFlag when the step starts, also when the cutscene
 * is skipped.
 */
using System.IO;
using UnityEngine;

public class CSNext : CSInfo {
	
	int		_flag;

	public CSNext() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSNext::_flag")) {
			return false;
		}
		_flag		= int.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		ImmortalCon.NextFlag	= this._flag;
		base.OnStart(bSkip);
		return true ;
	}
}
