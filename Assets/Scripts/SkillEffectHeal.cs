/*
 * A heal effect, a simple effect that sets its kind to kHeal when constructed.
 */
using UnityEngine;

public class SkillEffectHeal : SkillEffectSimple
{
	public SkillEffectHeal()
	{
		_kind = Category.kHeal;
	}
}
