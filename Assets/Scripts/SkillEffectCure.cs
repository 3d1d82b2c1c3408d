/*
 * A cure effect, a plain SkillEffect that only sets its kind to kCure when constructed.
 */
using UnityEngine;

public class SkillEffectCure : SkillEffect
{
	public SkillEffectCure()
	{
		_kind = Category.kCure;
	}
}
