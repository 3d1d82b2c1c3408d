/// <summary>
/// Attack that pushes a single target one cell away from the user; it is never countered.
/// </summary>
public class SkillEffectAttackWithPush : SkillEffectSimple
{
	public SkillEffectAttackWithPush()
	{
		_kind = Category.kAttackWithPush;
	}
}
