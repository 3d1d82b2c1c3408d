/// <summary>
/// Skill effect marked with the resurrection category.
/// </summary>
public class SkillEffectResurrection : SkillEffectSimple
{
	public SkillEffectResurrection()
	{
		_kind = Category.kResurrection;
	}
}
