/*
 * Extends a character definition with a skill list read from text after the base fields: a count
 * line, then a level limit line and a skill ID line for each skill. Skill IDs are resolved through
 * CharSkillCon, so its skills must be loaded before these definitions.
 */
using System.IO;

public class DefSkilledChar : DefChar
{
	public class DefSkillRef
	{
		private int _levelLimit;
		private Skill _skill;
		
		public DefSkillRef()
		{
		}
		
		public int LevelLimit { get { return _levelLimit; } }
		public Skill Skill { get { return _skill; } }
		
		/// <summary>
		/// Fails on a missing line or an unknown skill ID, and int.Parse throws on a line that is
		/// not a number.
		/// </summary>
		public bool Load( TextReader reader )
		{
			//LEVEL_LIMIT!
			if( !AppHelper.DoesHaveMoreData( reader, "DefSkilledChar::DefSkillRef::_levelLimit" ) ) return false;
			_levelLimit = int.Parse( reader.ReadLine() );
			//SKILL!
			if( !AppHelper.DoesHaveMoreData( reader, "DefSkilledChar::DefSkillRef::skillID" ) ) return false;
			int skillID = int.Parse( reader.ReadLine() );
			_skill = CharSkillCon.Instance.Find( skillID );
			if( _skill == null )
			{
				UnityEngine.Debug.Log( "Failed: _skill = CharSkillCon.Instance.Find(" + skillID + ")" );
				return false;
			}
			return true;
		}
	}
	
	private DefSkillRef[] _skills;
	
	public DefSkilledChar()
	{
	}
	
	public DefSkillRef[] Skills { get { return _skills; } }
	
	public override bool Load( TextReader reader )
	{
		if( !base.Load( reader ) ) return false;

		if( !AppHelper.DoesHaveMoreData( reader, "DefSkilledChar::count" ) ) return false;
		// A count of 2 reads four more lines and a count of 0 leaves an empty array; a negative
		// count makes the array allocation throw.
		int count = int.Parse( reader.ReadLine() );
		_skills = new DefSkillRef[count];
		if( _skills == null )
		{
			UnityEngine.Debug.Log( "Failed: _skills = new DefSkillRef[" + count + "]" );
			return false;
		}
		for( int ite = 0; ite < _skills.Length; ite++ )
		{
			_skills[ite] = new DefSkillRef();
			if( _skills[ite] == null )
			{
				UnityEngine.Debug.Log( "Failed: _skills[" + ite + "] = new DefSkillRef()" );
				return false;
			}
			// Loading stops at the first failing entry, which leaves the later slots null.
			if( !_skills[ite].Load( reader ) ) return false;
		}
		return true;
	}
}
