using UnityEngine;
using System.IO;

/// <summary>
/// An effect with a power: after the SkillEffect lines it reads, one per line, the ability mask,
/// the minimum value, the weight (per mille) and the maximum value. SkillHelper.GetSkillPower
/// turns them into min(MinValue + average of the masked abilities * Weight / 1000, MaxValue).
/// </summary>
public class SkillEffectSimple : SkillEffect
{
	private int _abilityMask;
	private int _minValue;
	private int _weight;
	private int _maxValue;
	
	public SkillEffectSimple()
	{
	}
	
	// Bit i selects Ability.Kind i (0..10).
	public int AbilityMask { get { return _abilityMask; } }
	public int MinValue { get { return _minValue; } }
	public int Weight { get { return _weight; } }
	public int MaxValue { get { return _maxValue; } }
	
	public override bool Load( TextReader reader )
	{
		if( !base.Load( reader ) ) return false;
		
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffectSimple::_abilityMask" ) ) return false;
		_abilityMask = int.Parse( reader.ReadLine() );
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffectSimple::_minValue" ) ) return false;
		_minValue = int.Parse( reader.ReadLine() );
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffectSimple::_weight" ) ) return false;
		_weight = int.Parse( reader.ReadLine() );
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffectSimple::_maxValue" ) ) return false;
		_maxValue = int.Parse( reader.ReadLine() );
		
		return true;
	}
}
