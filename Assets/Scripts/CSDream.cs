/*
 * Turns the dream fog on or off through FogController. When the cutscene is skipped, the fog is
 * left unchanged.
 */
using System.IO;
using UnityEngine;

public class CSDream : CSInfo {
	bool	_bDreaming;

	public CSDream() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSDream::_bDreaming")) {
			return false;
		}
		_bDreaming		= bool.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			FogController.Instance.SetFog(_bDreaming);
		}
		base.OnStart(bSkip);
		return true ;
	}
}
