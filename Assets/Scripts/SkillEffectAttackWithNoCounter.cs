/// <summary>
/// Attack that is never countered.
/// </summary>
public class SkillEffectAttackWithNoCounter : SkillEffectSimple
{
	public SkillEffectAttackWithNoCounter()
	{
		_kind = Category.kAttackWithNoCounter;
	}
}
