/*
 * Defines one effect of a skill, loaded from text. CreateAndLoad reads a type name line, creates
 * the matching subclass and lets its Load read the probability, the magical flag and a screenplay
 * count followed by that many screenplays. Ready readies every screenplay, and Play then runs them
 * all and reports whether all of them returned true.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class SkillEffect
{
	public enum Category
	{
		kAttack,
		kHeal,
		kCure,
		kBless,
		kCurse,
		kInfection,
		kResurrection,
		kDirAttack,
		kAttackWithSuction,
		kAttackHPAndMana,
		kAttackWithPush,
		kAttackWithNoCounter,
		kAttackAndMove,
		kCircularAttack,
		kLuckyAttack
	}
	
	private int _probability;
	/// <summary>
	/// Not assigned in this class, so it defaults to kAttack here.
	/// </summary>
	protected Category _kind;
	private bool _bMagicalEffect = false;
	private SkillScreenplay[] _screenplays = new SkillScreenplay[0];
	
	public SkillEffect()
	{
	}
	
	public Category Kind { get { return _kind; } }
	public int Probability { get { return _probability; } }
	public bool IsMagicalEffect { get { return _bMagicalEffect; } }
	public SkillScreenplay[] Screenplays { get { return _screenplays; } }
	
	/// <summary>
	/// Each value is one line in a fixed order. A missing line logs through AppHelper and returns
	/// false, while int.Parse and bool.Parse throw on malformed text; bool.Parse accepts true or
	/// false in any letter case.
	/// </summary>
	public virtual bool Load( TextReader reader )
	{
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffect::_probability" ) ) return false;
		_probability = int.Parse( reader.ReadLine() );
		//MAGE!
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffect::_bMagicalEffect" ) ) return false;
		_bMagicalEffect = bool.Parse( reader.ReadLine() );
		//SCREENPLAY!
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffect::count" ) ) return false;
		int count = int.Parse( reader.ReadLine() );
		// With a count of 0 or less _screenplays stays empty, and Ready and Play run no screenplay.
		if( count > 0 )
		{
			_screenplays = new SkillScreenplay[count];
			if( _screenplays == null )
			{
				Debug.Log( "Failed: _screenplays = new SkillScreenplay[" + count + "]" );
				return false;
			}
			for( int ite = 0; ite < _screenplays.Length; ite++ )
			{
				// The first screenplay that fails to load aborts the whole effect.
				_screenplays[ite] = SkillScreenplay.CreateAndLoad( reader );
				if( _screenplays[ite] == null ) return false;
			}
		}
		return true;
	}
	
	public void Ready()
	{
		foreach( SkillScreenplay screenplay in _screenplays ) screenplay.Ready();
	}
	
	/// <summary>
	/// Every screenplay is played on each call, even after one returns false, so all of them
	/// advance together. The result is true only when none of them returned false.
	/// </summary>
	public bool Play( UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field )
	{
		bool bProgress = true;
		foreach( SkillScreenplay screenplay in _screenplays )
		{
			if( !screenplay.Play( user, targets, skill, field ) ) bProgress = false;
		}
		
		//山場演出を行う場合
		if( bProgress && FightCamController.Instance.IsActivated )
		{
			AppHelper.ChangeLayersInChildren( user.ArmedVehicleController.Transform, 0 );
			AppHelper.ChangeLayersInChildren( user.ArmedVehicleController.UnitInfoController.Transform, 0 );
			foreach( UnitInfo scenarioUnit in targets )
			{
				AppHelper.ChangeLayersInChildren( scenarioUnit.ArmedVehicleController.Transform, 0 );
				AppHelper.ChangeLayersInChildren( scenarioUnit.ArmedVehicleController.UnitInfoController.Transform, 0 );
			}
			
			CameraController.Instance.Enable( true );
			FightCamController.Instance.Enable( false );
		}
		
		return bProgress;
	}
	
	/// <summary>
	/// Names are matched exactly and case-sensitively against fifteen known types. An unknown name
	/// logs and returns null without reading further lines, and a failed Load also returns null.
	/// </summary>
	public static SkillEffect CreateAndLoad( TextReader reader )
	{
		//TYPE!
		if( !AppHelper.DoesHaveMoreData( reader, "SkillEffect::type" ) ) return null;
		string className = reader.ReadLine();
		
		SkillEffect effect = null;
		if( className == "EffectAttack" ) effect = new SkillEffectAttack();
		else if( className == "EffectHeal" ) effect = new SkillEffectHeal();
		else if( className == "EffectCure" ) effect = new SkillEffectCure();
		else if( className == "EffectBless" ) effect = new SkillEffectBless();
		else if( className == "EffectCurse" ) effect = new SkillEffectCurse();
		else if( className == "EffectInfection" ) effect = new SkillEffectInfection();
		else if( className == "EffectResurrection" ) effect = new SkillEffectResurrection();
		else if( className == "EffectDirAttack" ) effect = new SkillEffectDirAttack();
		else if( className == "EffectAttackWithSuction" ) effect = new SkillEffectAttackWithSuction();
		else if( className == "EffectAttackHPAndMana" ) effect = new SkillEffectAttackHPAndMana();
		else if( className == "EffectAttackWithPush" ) effect = new SkillEffectAttackWithPush();
		else if( className == "EffectAttackWithNoCounter" ) effect = new SkillEffectAttackWithNoCounter();
		else if( className == "EffectAttackAndMove" ) effect = new SkillEffectAttackAndMove();
		else if( className == "EffectCircularAttack" ) effect = new SkillEffectCircularAttack();
		else if( className == "EffectLuckyAttack" ) effect = new SkillEffectLuckyAttack();
		if( effect == null )
		{
			Debug.Log( "Failed: effect = SkillEffect()" );
			return null;
		}
		return effect.Load( reader ) ? effect : null;
	}
}
