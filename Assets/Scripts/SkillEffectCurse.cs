/*
 * A curse effect, an ability effect that sets its kind to kCurse when constructed.
 */
using UnityEngine;

public class SkillEffectCurse : SkillEffectAbility
{
	public SkillEffectCurse()
	{
		_kind = Category.kCurse;
	}
}
