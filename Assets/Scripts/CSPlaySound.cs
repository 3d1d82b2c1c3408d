/*
 * Plays a sound loaded by name from the Sounds resource folder unless the cutscene is skipped. A
 * missing clip fails the step at start.
 */
using System.IO;
using UnityEngine;

public class CSPlaySound : CSInfo {
	string		_soundName;
	public CSPlaySound() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSPlaySound::_soundName")) {
			return false;
		}
		_soundName		= reader.ReadLine();
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			AudioClip	clip	= SoundCon.Instance.Load("Sounds/" + this._soundName);
			if(null == clip) {
				return false;
			}
			SoundCon.Instance.PlaySound(clip);
		}
		base.OnStart(bSkip);
		return true ;
	}
}
