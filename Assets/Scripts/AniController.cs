/*
 * Drives a legacy Animation component by playing named clips, either by cross-fading or by
 * restarting them. It remembers which clip should follow a play-once clip. Update polls the
 * current clip each frame: when fewer than _crtFinish seconds remain of a Once clip, it switches
 * to the follow-up clip (the queued next clip, or the base clip), or stops tracking if the queued
 * clip is the die clip, and then fires the one-shot completion callback. A separate timer adds up
 * Time.deltaTime to a target and fires OnTimer once. Each successful SetAnimation call clears both
 * the timer and the completion callback, so register callbacks after starting the clip.
 */
using UnityEngine;

public class AniController : MonoBehaviour
{
    OnWhateverDelegate OnTimer;
    OnWhateverDelegate OnCompleteAni;

    Animation _animation;
    string _cAniName;
    AnimationState _cAniState;
    string _nAniName;

    /// <summary>
    /// _crtFinish is the lead time, in seconds, before the end of a Once clip at which Update
    /// reacts; only Once clips change it.
    /// </summary>
    float _crtStart, _crtFinish;

    /// <summary>
    /// A _destTime of 0 means no timer is pending; _advanceTime is the time counted toward it.
    /// </summary>
    float _advanceTime;
    float _destTime;

	[SerializeField] string _baseAniName = "Idle";
	[SerializeField] string _dieAniName = "Die";
    
    public string BaseAniName
    {
    	set { _baseAniName = value; }
    }
    public string DieAniName
    {
    	get
    	{
    		return _dieAniName;
    	}
    	set
    	{
    		_dieAniName = value;
    	}
    }
    public OnWhateverDelegate OnCompleteAniCallback
    {
	   set { OnCompleteAni = value; }
    }

    public string CurrentAniName
    {
        get { return _cAniName; }
    }

    void Start()
    {
        _animation = animation;
        SetAnimation(_baseAniName);
	}
    
    void Update()
    {
        // Example: with a length of 1.0 s and _crtFinish of 0.3, this fires once time passes 0.7
        // s. Later clips change _cAniState, which stops it firing again for the same clip.
        if (_cAniState != null
            && _cAniState.wrapMode == WrapMode.Once
            && _cAniState.length - _cAniState.time < _crtFinish)
        {
            // Taken before SetAnimation below clears it.
            OnWhateverDelegate onCompleteAni = OnCompleteAni;
            // With no follow-up queued, the controller returns to the base clip unless the base
            // clip is already current.
            if (_nAniName == null)
            {
                if (_baseAniName != _cAniName)
                    SetAnimation(_baseAniName);
            }
            else if (_nAniName == _dieAniName)
            {
           		// The die clip is not started here; clearing the state only stops Update from
           		// tracking further, and the callback below still fires.
           		_cAniState = null;
            }
            else
            {
                // Fades in over the same lead time that triggered the switch and gives the new
                // clip a 0.3 s finish margin. Passing null as the next clip also clears any queue.
                SetAnimation(_nAniName, null, _crtFinish, 0.3f);
                _nAniName = null;
            }

            if (onCompleteAni != null)
            {
                // The completion callback fires only once and is cleared before it runs, so it can
                // register another.
                OnCompleteAni = null;
                onCompleteAni();
            }
        }

        if (_destTime > 0)
        {
            // Time.deltaTime is not scaled by clip speed; SetTimer already folded the speed into
            // _destTime.
            if ((_advanceTime += Time.deltaTime) >= _destTime)
            {
                // Zeroed before the callback so the timer fires only once and the callback may
                // start a new one.
                _destTime = 0;
                if (OnTimer != null)
                    OnTimer();
            }
        }

	}

    public void SetAniStop()
    {
        // Jumps straight to the base clip without a cross-fade, and only if something is playing.
        if (_animation.isPlaying)
        {
            _animation.Stop();
            _animation.Play(_baseAniName);
        }
    }
    
    public bool SetAnimation(string aniNameToPlay, string nextAniName, float crtStart, float crtFinish)
    {
    		// The indexer gives null for an unknown clip name, which leads to the false return
    		// below.
    		AnimationState tAniState = _animation[aniNameToPlay];
        if (tAniState != null)
        {
            // A Once clip that is already playing is stopped and rewound so it replays from the
            // start rather than carrying on.
            if (tAniState.wrapMode == WrapMode.Once
                    && _animation.IsPlaying(aniNameToPlay))
            {
                _animation.Stop(aniNameToPlay);
                _animation.Rewind(aniNameToPlay);
                _animation.Play(aniNameToPlay);
            }
            else
            {
                _animation.CrossFade(aniNameToPlay, crtStart);
            }

            _cAniState = tAniState;
            // Looping clips keep the previous _crtFinish, since Update only reads it for Once
            // clips.
            if (tAniState.wrapMode == WrapMode.Once)
            	_crtFinish = crtFinish;
            _cAniName = aniNameToPlay;
            _nAniName = nextAniName;

            // Any pending timer and completion callback belong to the old clip and are dropped
            // here.
            _destTime = 0;
            OnCompleteAni = null;
        }
        else
        {
            Debug.Log("[AniController] Could not find " + aniNameToPlay);
            return false;
        }
        return true;
	}
    
    public bool SetAnimation(string aniNameToPlay, string nextAniName)
    {
        // Uses 0.3 s for both the fade-in time and the finish lead time.
        return SetAnimation(aniNameToPlay, nextAniName, 0.3f, 0.3f);
    }
    
    public bool SetAnimation(string aniNameToPlay)
    {
        return SetAnimation(aniNameToPlay, null);
    }

    public bool IsPlayingNoLoop()
    {
        // Any wrap mode other than Loop counts as non-looping here, not just Once.
        return _cAniState != null && _cAniState.wrapMode != WrapMode.Loop;
    }

    public bool IsAbleToPlayNoLoop()
    {
        return !IsPlayingNoLoop();
    }

    public bool IsPlaying(string aniName)
    {
        return _animation.IsPlaying(aniName);
    }

    public bool IsPlaying()
    {
        return _animation.isPlaying;
    }

    public bool PlayBaseAnimation()
    {
        return SetAnimation(_baseAniName);
    }

    public void SetSpeed(float speed)
    {
        // Only the current clip's speed changes; the next clip starts at its own speed.
        if (_cAniState != null)
            _cAniState.speed = speed;
    }
    
	// onTimerCallback을 frame에 콜한다. 단 frame이 0일때는 콜 안한다.
    public void SetTimer(int frame, OnWhateverDelegate onTimerCallback)
    {
        // The delay is scaled by the current clip's speed, so a clip must already be set through
        // SetAnimation.
        OnTimer = onTimerCallback;
        _advanceTime = 0;
        
		//frame이 0일때는, 0을 리턴
		_destTime = ConvertFrameToTime(frame, _cAniState.speed);
    }

    public void ClearTimer()
    {
        _destTime = 0;
    }

    public void AddMixing(string aniName, Transform mix)
    {
        _animation[aniName].AddMixingTransform(mix);
    }

    public void RemoveMixing(string aniName, Transform mix)
    {
        _animation[aniName].RemoveMixingTransform(mix);
    }

    public void Blend(string aniName, float weight, float fadeLength)
    {
        _animation.Blend(aniName, weight, fadeLength);
    }

    public static float ConvertFrameToTime(int frame, float speed)
    {
        // Assumes 0.033 s per frame scaled by 1/speed: 30 frames at speed 1 give 0.99 s, and at
        // speed 2 give 0.495 s.
        return frame * (0.033f * (1 / speed));
    }
}
