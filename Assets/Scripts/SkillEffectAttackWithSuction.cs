/// <summary>
/// Attack whose user regains Ratio percent of the damage dealt.
/// </summary>
public class SkillEffectAttackWithSuction : SkillEffectRatio
{
	public SkillEffectAttackWithSuction()
	{
		_kind = Category.kAttackWithSuction;
	}
}
