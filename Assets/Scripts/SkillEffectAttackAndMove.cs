/// <summary>
/// Attack after which the user may move again; it is never countered.
/// </summary>
public class SkillEffectAttackAndMove : SkillEffectSimple
{
	public SkillEffectAttackAndMove()
	{
		_kind = Category.kAttackAndMove;
	}
}
