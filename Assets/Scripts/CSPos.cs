/*
 * Extends the object-ID step with a grid cell, read as an x line and then a y line right after the
 * ID.
 */
using UnityEngine;
using System.IO;

public class CSPos : CSObject {
	protected Position _pos;

	public override bool Load(StringReader reader) {
		if (!base.Load(reader)) {
			return false;
		}
		if (!AppHelper.DoesHaveMoreData(reader, "CSObject::_pos.x")) {
			return false;
		}
		_pos.x = int.Parse(reader.ReadLine());
		if (!AppHelper.DoesHaveMoreData(reader, "CSObject::_pos.y")) {
			return false;
		}
		_pos.y = int.Parse(reader.ReadLine());
		return true;
	}
}
