/*
 * An infection effect, a duration effect that sets its kind to kInfection when constructed.
 */
using UnityEngine;

public class SkillEffectInfection : SkillEffectDuration
{
	public SkillEffectInfection()
	{
		_kind = Category.kInfection;
	}
}
