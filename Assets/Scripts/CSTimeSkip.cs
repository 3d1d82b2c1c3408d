/*
 * Waits a fixed number of seconds, read from one line, before the step finishes.
 */
using System.IO;
using UnityEngine;

public class CSTimeSkip : CSInfo {
	float	_while;

	public CSTimeSkip() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSTimeSkip::_while")) {
			return false;
		}
		_while	= float.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		// Turns the duration into an end time: _while 2.0 at Time.time 10 becomes 12. A second
		// call to OnStart would add Time.time again.
		this._while	+= Time.time ;
		base.OnStart(bSkip);
		return true ;
	} 
	
	public override bool OnUpdate() {
		if(Time.time >= this._while) {
			this._bCompleted	= true ;
		}
		return this._bCompleted;
	}

}
