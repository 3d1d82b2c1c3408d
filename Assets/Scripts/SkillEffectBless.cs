/// <summary>
/// A bless effect, an ability effect that sets its kind to kBless when constructed.
/// </summary>
public class SkillEffectBless : SkillEffectAbility
{
	public SkillEffectBless()
	{
		_kind = Category.kBless;
	}
}
