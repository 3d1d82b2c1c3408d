/// <summary>
/// A distance skill effect whose constructor tags it with the kDirAttack category.
/// </summary>
public class SkillEffectDirAttack : SkillEffectDistance
{
	public SkillEffectDirAttack()
	{
		_kind = Category.kDirAttack;
	}
}
