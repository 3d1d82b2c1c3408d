/// <summary>
/// Plain attack: damage is the skill power less the target's defence.
/// </summary>
public class SkillEffectAttack : SkillEffectSimple
{
	public SkillEffectAttack()
	{
		_kind = Category.kAttack;
	}
}
