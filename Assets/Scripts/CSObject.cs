/*
 * A cutscene step whose Load reads the integer object ID that subclasses use to find their
 * character.
 */
using UnityEngine;
using System.IO;

public class CSObject : CSInfo {
	protected int _objID;

	public override bool Load(StringReader reader) {
		if (!AppHelper.DoesHaveMoreData(reader, "CSObject::_objID")) {
			return false;
		}
		_objID = int.Parse(reader.ReadLine());
		return true;
	}
}
