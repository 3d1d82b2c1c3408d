/// <summary>
/// Skill effect marked with the attack HP and mana category; it hits as a plain attack.
/// </summary>
public class SkillEffectAttackHPAndMana : SkillEffectSimple
{
	public SkillEffectAttackHPAndMana()
	{
		_kind = Category.kAttackHPAndMana;
	}
}
