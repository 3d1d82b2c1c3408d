/*
 * Switches the background music to a clip loaded by name from the BGMs resource folder. It has no
 * OnUpdate of its own, so completion is left to the base class.
 */
using System.IO;
using UnityEngine;

public class CSChangeBGM : CSInfo {
	string		_bgmName;
	AudioClip	_clip;
	public CSChangeBGM() {
	}
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSPlaySound::_bgmName")) {
			return false;
		}
		_bgmName		= reader.ReadLine();
		return true;
	}

	public override bool OnStart(bool bSkip) {
		if(false == bSkip) {
			this._clip	= SoundCon.Instance.Load("BGMs/" + _bgmName);
			if(null == this._clip) {
				return false;
			}
			// The clip is loaded even when music is switched off, so a missing file fails the step
			// in both cases.
			if(true == GameSettings.IsPlayingBGM) {
				SoundCon.Instance.PlayBGM(this._clip);
			}
		}
		base.OnStart(bSkip);
		return true ;
	}
}
