/*
 * Reads nothing and does not call base.Load; it only sets the base flag _bAwaiter.
 */
using System.IO;
using UnityEngine;

public class CSWait : CSInfo {
	public CSWait() {
	}

	public override bool Load(StringReader reader) {
		this._bAwaiter	= true;
		return true;
	}
}
