/// <summary>
/// Attack that hits one time in three and takes half the target's hit points.
/// </summary>
public class SkillEffectLuckyAttack : SkillEffectSimple
{
	public SkillEffectLuckyAttack()
	{
		_kind = Category.kLuckyAttack;
	}
}
