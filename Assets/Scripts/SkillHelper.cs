/*
 * Holds battle formulas for skills: power from averaged abilities, reach, attack points after
 * defense, and hit and counter chances from quickness, evasion and facing. It also has checks on
 * effect kinds and helpers that show a magic circle or a damage number. Several checks judge a
 * skill by its first effect only, while power, attack points, range and AddPoint take an effect
 * index.
 */
using UnityEngine;

public static class SkillHelper
{
	//スキルのパワーを取得する。
	public static int GetSkillPower( Skill skill, int effectIndex, UnitInfo unit )
	{
		SkillEffectSimple simpleEffect = skill.Effects[effectIndex] as SkillEffectSimple;
		if( simpleEffect == null ) return 0;
		int mask = simpleEffect.AbilityMask;
		int abilitySum = 0;
		int abilityCount = 0;
		//指定してある能力のパラメータを合計する。
		for( int ite = 0; ite < (int)Ability.Kind.kLength; ite++ )
		{
			if( (mask & (1 << ite)) > 0 )
			{
				abilitySum += unit.GetCurrentAbility( ite );
				abilityCount++;
			}
		}
		//能力の平均値を求める。
		int average = abilityCount > 0 ? abilitySum / abilityCount : 0;
		//スキルの威力になる。
		return Mathf.Min( simpleEffect.MinValue + average * simpleEffect.Weight / 1000, simpleEffect.MaxValue );
	}
	
	//範囲を取得する。
	public static Range GetSkillRange( DefSkilledChar.DefSkillRef skillRef, int effectIndex )
	{
		Range range;
		SkillEffectDistance distanceEffect = skillRef.Skill.Effects[effectIndex] as SkillEffectDistance;
		//距離の設定ではない場合は、スキルの有効範囲を直接適用する。
		if( distanceEffect == null )
			range = new Range( skillRef.Skill.DisabledRange + 1, skillRef.Skill.EnabledRange );
		//距離の設定である場合は、否応なく最初から効果発動する範囲にする。
		else
			range = new Range( 1, distanceEffect.Distance );
		return range;
	}
	
	//攻撃指数を取得する。
	public static int GetAttackPoint( Skill skill, UnitInfo attacker, UnitInfo defender, int effectIndex )
	{
		int point = 0;
		//攻撃ができない場合
		if( !IsAttackable( skill ) )
			point = 0;
		//魔法攻撃スキルの場合
		else if( skill.Effects[effectIndex].IsMagicalEffect )
		{
			//攻撃力が高くなる効果であり、攻撃力が下がる心配がないスキルではないならば
			if( skill.Effects[effectIndex].Kind != SkillEffect.Category.kInfection )
				point = -defender.GetCurrentAbility( Ability.Kind.kMagicalDefense );
		}
		//物理攻撃スキルの場合
		else
		{
			point = -defender.GetCurrentAbility( Ability.Kind.kDefense );
		}
		return Mathf.Max( 1, GetSkillPower( skill, effectIndex, attacker ) + point );
	}
	
	//的中率を求める。
	public static int GetPercentage( Skill skill, UnitInfo attacker, UnitInfo defender, int range, bool bCounter, bool bEnableCounter )
	{
		// kLength stands for an unknown direction, so the full overload works the direction out
		// from the positions.
		return GetPercentage( skill, attacker, defender, range, bCounter, bEnableCounter, DirDefs.CharDir.kLength );
	}
	public static int GetPercentage( Skill skill, UnitInfo attacker, UnitInfo defender, int range, bool bCounter, bool bEnableCounter, DirDefs.CharDir dir )
	{
		//万が一回避されることのない効果は100%命中する。
		if( skill.Effects[0].Kind == SkillEffect.Category.kBless ||
				skill.Effects[0].Kind == SkillEffect.Category.kCure ||
				skill.Effects[0].Kind == SkillEffect.Category.kHeal ||
				skill.Effects[0].Kind == SkillEffect.Category.kResurrection ) {
			return 100;
		}
		//運の攻撃は33%命中する。
		if( skill.Effects[0].Kind == SkillEffect.Category.kLuckyAttack ) {
			return 33;
		}
		
		// Quickness 60, QuicknessFixer 10 and evasion 20 give 50. At range 1 a direction matching
		// the defender's current facing makes it 60, and an orthogonal one makes it 55. A
		// counterable, non-counter attack with counters enabled then drops 60 to 10. The casts
		// truncate, and only this path reaches the 5 to 95 clamp; the 100 and 33 returns above
		// skip it.
		int percentage = attacker.GetCurrentAbility( Ability.Kind.kQuickness ) + skill.QuicknessFixer - defender.GetCurrentAbility( Ability.Kind.kEvasion );
		
		//範囲が近距離で、相手が移動していないなら、
		if( range == 1 ) {
			//方向に関して、デフォルトで相手が移動していない扱いをし、方向がわかるのであれば、相手が移動しているかチェックする。
			DirDefs.CharDir finalDir = dir == DirDefs.CharDir.kLength ? DirDefs.GetDir( attacker.PosX, attacker.PosY, defender.PosX, defender.PosY ) : dir;
			// When no direction results, the facing bonus is skipped, but the counter penalty
			// still applies.
			if( finalDir != DirDefs.CharDir.kLength ) {
				//立体的に一致しているなら、20%ボーナス
				if( finalDir == defender.ArmedVehicleController.CurrentDir )
					percentage = (int)(percentage * 1.2f);
				//そうでないなら直交しているかチェック
				else if( DirDefs.IsOrthogonal( finalDir, defender.ArmedVehicleController.CurrentDir ) )
					percentage = (int)(percentage * 1.1f);
			}
			//反撃がなく、反撃が予見できるのであれば、50%減
			if( !IsNoCounterSkill( skill ) && !bCounter && bEnableCounter )
				percentage -= 50;
		}
		return Mathf.Clamp( percentage, 5, 95 );
	}
	
	//反撃される確率を求める。
	public static int GetCounterPercentage( Skill skill, UnitInfo attacker, UnitInfo defender )
	{
		return GetCounterPercentage( skill, attacker, defender, DirDefs.CharDir.kLength );
	}
	public static int GetCounterPercentage( Skill skill, UnitInfo attacker, UnitInfo defender, DirDefs.CharDir dir )
	{
		return GetCounterPercentage( skill, attacker, defender, dir, DirDefs.CharDir.kLength );
	}
	/// <summary>
	/// dir is the defender's direction and oldDir the attacker's. kLength in dir falls back to the
	/// defender-to-attacker direction worked out from positions, and kLength in oldDir falls back
	/// to the attacker's current facing.
	/// </summary>
	public static int GetCounterPercentage( Skill skill, UnitInfo attacker, UnitInfo defender, DirDefs.CharDir dir, DirDefs.CharDir oldDir )
	{
		// A base of 50 becomes 40 when the two directions are orthogonal and 30 when they are
		// equal, before the 5 to 95 clamp.
		int percentage = attacker.GetCurrentAbility( Ability.Kind.kQuickness ) + skill.QuicknessFixer - defender.GetCurrentAbility( Ability.Kind.kEvasion );
		DirDefs.CharDir attackerDir = oldDir == DirDefs.CharDir.kLength ? attacker.ArmedVehicleController.CurrentDir : oldDir;
		DirDefs.CharDir defenderDir = dir == DirDefs.CharDir.kLength ? DirDefs.GetDir( defender.PosX, defender.PosY, attacker.PosX, attacker.PosY ) : dir;
		//方向に関して、その場にいる相手が移動していないのであれば、
		if( attackerDir != DirDefs.CharDir.kLength ) {
			//直交状態なら20%減
			if( DirDefs.IsOrthogonal( defenderDir, attackerDir ) )
				percentage = (int)(percentage * 0.8f);
			//同方向なら40%減
			else if( defenderDir == attackerDir )
				percentage = (int)(percentage * 0.6f);
		}
		return Mathf.Clamp( percentage, 5, 95 );
	}
	
	//命中計算が必要な攻撃的な効果かを取得する。命中計算が不要な攻撃的な効果があるため。
	public static bool IsAttackable( Skill skill )
	{
		//回避されることのない効果なら攻撃可能ではない。
		if( skill.Effects[0].Kind == SkillEffect.Category.kBless ||
				skill.Effects[0].Kind == SkillEffect.Category.kCure ||
				skill.Effects[0].Kind == SkillEffect.Category.kHeal ||
				skill.Effects[0].Kind == SkillEffect.Category.kResurrection ) {
			return false;
		}
		return true;
	}
	/// <summary>
	/// Also rejects curses and infections, so only kAttack and the kinds from kDirAttack onward
	/// pass.
	/// </summary>
	public static bool IsPureAttackable( Skill skill, int effectIndex )
	{
		if( skill.Effects[effectIndex].Kind == SkillEffect.Category.kBless ||
				skill.Effects[effectIndex].Kind == SkillEffect.Category.kCure ||
				skill.Effects[effectIndex].Kind == SkillEffect.Category.kHeal ||
				skill.Effects[effectIndex].Kind == SkillEffect.Category.kCurse ||
				skill.Effects[effectIndex].Kind == SkillEffect.Category.kInfection ||
				skill.Effects[effectIndex].Kind == SkillEffect.Category.kResurrection )
			return false;
		return true;
	}
	public static bool IsPureAttackable( Skill skill )
	{
		return IsPureAttackable( skill, 0 );
	}
	
	//反撃されないスキルを取得する。範囲指定可能なスキルなどは対象相手以外にダメージを与えるため。
	public static bool IsNoCounterSkill( Skill skill )
	{
		if( skill.Effects[0].Kind == SkillEffect.Category.kCurse ||
				skill.Effects[0].Kind == SkillEffect.Category.kInfection ||
				skill.Effects[0].Kind == SkillEffect.Category.kAttackWithPush ||
				skill.Effects[0].Kind == SkillEffect.Category.kAttackAndMove ||
				skill.Effects[0].Kind == SkillEffect.Category.kAttackWithNoCounter ) return true;
		return skill.IsMassEffect || skill.EnabledRange > 1;
	}
	
	//スキル演出時に巨大な魔法陣を表示する。
	public static void ShowMagicCircleIfPossible( Skill skill, UnitInfo unit )
	{
		if( skill.Effects[0].IsMagicalEffect ) {
			int type = 0;
			if( skill.Effects[0].Kind == SkillEffect.Category.kCure ||
					skill.Effects[0].Kind == SkillEffect.Category.kHeal ||
					skill.Effects[0].Kind == SkillEffect.Category.kResurrection ) {
				type = 3;
			}
			else if( skill.Effects[0].Kind == SkillEffect.Category.kBless ) {
				type = 1;
			}
			else if( skill.Effects[0].Kind == SkillEffect.Category.kCurse ||
					skill.Effects[0].Kind == SkillEffect.Category.kInfection ) {
				type = 2;
			}
			MagicCircleController.Instance.Show( true, type, unit );
		}
	}
	
	//スキルの演出時に、ダメージポイントを表示する。
	public static void AddPoint( Skill skill, UnitInfo target, int effectIndex )
	{
		int stimulation = target.Stimulation;
		int kind = -1;
		// Purity and the heal check are both judged on the given effect index.
		if( IsPureAttackable( skill, effectIndex ) )
			kind = 1;
		else if( skill.Effects[effectIndex].Kind == SkillEffect.Category.kHeal )
			kind = 0;
		if( kind != -1 )
		{
			Vector3 pos = target.ArmedVehicleController.Transform.position;
			PointGroupController.Instance.AddPoint( pos.x, pos.y + target.ArmedVehicleController.UnitInfoController.Lift + 0.1f, pos.z, stimulation, kind );
		}
	}
}
