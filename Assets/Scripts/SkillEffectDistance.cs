/*
 * Extends the simple skill effect with one more integer line, read after everything the base Load
 * consumes and exposed as Distance.
 */
using UnityEngine;
using System.IO;

public class SkillEffectDistance : SkillEffectSimple
{
	private int _distance;

	public int Distance
	{
		get { return _distance; }
	}

	public override bool Load(TextReader reader)
	{
		if (!base.Load(reader))
		{
			return false;
		}
		
		if (!AppHelper.DoesHaveMoreData(reader, "SkillEffectDistance::_distance"))
		{
			return false;
		}

		_distance = int.Parse(reader.ReadLine());
		
		return true;
	}
}
