/*
 * Represents one timed step of a skill's presentation, read from text and driven frame by frame.
 * CreateAndLoad reads a type name line, creates the matching subclass and lets Load read the
 * play-on-miss flag and then a delay in frames. Play is called repeatedly: it schedules a start
 * time, runs Start once that time has passed, then polls CheckComplete; Ready resets it for
 * another run.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;

public class SkillScreenplay
{
	private enum State
	{
		kNone,
		kInitialized,
		kPlayed,
		kCompleted
	}		

	private bool	_bPlayOnMiss;
	private int		_frame;
	private float	_startTime;
	private State	_state;

	public bool IsPlayOnMiss {get{return _bPlayOnMiss;}}
	public int Frame {get{return _frame;}}

	public virtual bool Load(TextReader reader)
	{
		if(AppHelper.DoesHaveMoreData(reader, "SkillScreenplay::_bPlayOnMiss") == false) return false;
		// bool.Parse throws on text other than true or false, and int.Parse below likewise throws
		// on a non-number.
		_bPlayOnMiss = bool.Parse(reader.ReadLine());

		if(AppHelper.DoesHaveMoreData(reader, "SkillScreenplay::_frame") == false) return false;
		_frame = int.Parse(reader.ReadLine());

		return true;
	}

	public virtual bool LoadResource()
	{
		return true;
	}

	public virtual void ReleaseResource()
	{
		
	}
	
	public virtual void Ready()
	{
		_state = State.kNone;
	}

	public bool Play(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
	{
		// Each call advances at most one state, so Start runs no earlier than the second call and
		// completion is reported no earlier than the third.
		if(_state == State.kNone)
		{
			// Each frame of delay counts as 0.033 seconds, so _frame 30 starts about 0.99 s after
			// the first call.
			_startTime = Time.time + _frame * 0.033f;
			_state = State.kInitialized;
		}
		else if(_state == State.kInitialized)
		{
			if(Time.time >= _startTime)
			{
				Start(user, targets, skill, field);
				_state = State.kPlayed;
			}
		}
		else if(_state == State.kPlayed)
		{
			if(CheckComplete(user, targets))
			{
				_state = State.kCompleted;
			}
		}

		return _state == State.kCompleted;
	}

	public virtual void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
	{
	}

	public virtual bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
	{
		return true;
	}

	public static SkillScreenplay CreateAndLoad(TextReader reader)
	{
		if(AppHelper.DoesHaveMoreData(reader, "SkillScreenplay::type") == false) return null;
		
		string type = reader.ReadLine();
		
		SkillScreenplay screenplay = null;
		if(type == "ScreenplayFadeout")
		{
			screenplay = new SkillScreenplayFadeout();
		}
		else if(type == "ScreenplayUserAnimation")
		{
			screenplay = new SkillScreenplayUserAnimation();
		}
		else if(type == "ScreenplayTargetAnimation")
		{
			screenplay = new SkillScreenplayTargetAnimation();
		}
		else if(type == "ScreenplayUserParticle")
		{
			screenplay =  new SkillScreenplayUserParticle();
		}
		else if(type == "ScreenplayTargetParticle")
		{
			screenplay =  new SkillScreenplayTargetParticle();
		}
		else if(type == "ScreenplayPlaySound")
		{
			screenplay =  new SkillScreenplayPlaySound();
		}
		else if(type == "ScreenplaySkillTargetParticle")
		{
			screenplay =  new SkillScreenplaySkillTargetParticle();
		}
        else if( type == "ScreenplayUserParticleEx" )
        {
            screenplay = new SkillScreenplayUserParticleEx();
        }
		
		// Unknown type names leave screenplay null, so the method logs and returns null; a failed
		// Load also returns null.
		if(screenplay == null)
		{
			Debug.Log("Failed: screenplay = SkillScreenplay()");
			return null;
		}
		
		return screenplay.Load(reader) ? screenplay : null;
	}
}
