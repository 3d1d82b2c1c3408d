/// <summary>
/// Attack on every cell around the user within the skill's enabled range.
/// </summary>
public class SkillEffectCircularAttack : SkillEffectSimple
{
	public SkillEffectCircularAttack()
	{
		_kind = Category.kCircularAttack;
	}
}
