/*
 * Sets ImmortalCon.NextStageName to the loaded stage name at start, whether or not the cutscene is
 * skipped. This overwrites any earlier value, such as the default set by CSChoiceStage.
 */
using System.IO;
using UnityEngine;

public class CSNextStage : CSInfo {
	string	_stageName;
	public CSNextStage() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSNextStage::_stageName")) {
			return false;
		}
		_stageName		= reader.ReadLine();
		return true;
	}

	public override bool OnStart(bool bSkip) {
		ImmortalCon.NextStageName	= _stageName ;
		return true ;
	}
}
