/*
 * Skill definition. Load reads one record line by line from a shared definitions reader and ends
 * with a count of effects, each of which SkillEffect reads itself. LoadResource and
 * ReleaseResource load and drop the user particle prefab and the resources of every effect's
 * screenplays. In battle, Ready resets the effects and the camera state, and Play is then called
 * with an effect index. On index 0 it decides once per use whether the camera should follow the
 * target after a delay, and every call hands off to the chosen effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class Skill {
    private int _id;
    public int ID { get { return _id; } }

    // 스킬의 이름과 설명
    private string[] _names = new string[3];
    public string[] Names { get { return _names; } }
    public string Name { get { return _names[(int)LangSettings.Current]; } }

    private string[] _descriptions = new string[3];
    public string[] Descriptions { get { return _descriptions; } }
    public string Description { get { return _descriptions[(int)LangSettings.Current]; } }

    // 여러명 동시에 공격할 수 있는가?
    private bool _bMassEffect;
    public bool IsMassEffect { get { return _bMassEffect; } }

    // 사용하는 마나량
    private int _consumingMana;
    public int ConsumingMana { get { return _consumingMana; } }

    // 사용자의 애니메이션
    private string _userAniName;
    public string UserAniName { get { return _userAniName; } }

    // 사용자의 파티클
    private string _userParticlePath;
    private GameObject _userParticlePrefab;
    public GameObject UserParticlePrefab { get { return _userParticlePrefab; } }

    // 공격 가능한 거리
    private int _enabledRange;
    public int EnabledRange { get { return _enabledRange; } }
    
    // 공격 불가능한 거리
    private int _disabledRange;
    public int DisabledRange { get { return _disabledRange; } }

    // 스킬의 거리
    private int _skillRange;
    public int SkillRange { get { return _skillRange; } }

    // 퀵니스. 이동력 관련
    private int _quicknessFixer;
    public int QuicknessFixer { get { return _quicknessFixer; } }
    
    // 효과의 종류들 (보통 0번 타격, 1번 타격, 마무리 타격.)
    private SkillEffect[] _effects;
    public SkillEffect[] Effects { get { return _effects; } }

    // 현재 적용되고 있는 효과 번호.
    private int _currentEffect;
    public int CurrentEffect { get { return _currentEffect; } }
    
    // For Cam Move
    private int _camMoveStatus; // 0=preset, 1=target, 2=neighbor.
    /// <summary>
    /// Time.time at which status 1 starts moving the camera to the first target.
    /// </summary>
    private float _camMoveTime;

    /// <summary>
    /// True only for the four cells beside the user in a straight line: a user at (3,5) matches
    /// (2,5), (4,5), (3,4) and (3,6), but not the diagonal (4,6).
    /// </summary>
    private bool IsNeighbor(UnitInfo user, UnitInfo target)
    {
        int userPosX = user.PosX;
        int userPosY = user.PosY;
        int targetPosX = target.PosX;
        int targetPosY = target.PosY;

        return ((targetPosX == userPosX - 1) && (targetPosY == userPosY)) ||
                ((targetPosX == userPosX + 1) && (targetPosY == userPosY)) ||
                ((targetPosX == userPosX) && (targetPosY == userPosY - 1)) ||
                ((targetPosX == userPosX) && (targetPosY == userPosY + 1));
    }

    /// <summary>
    /// The order of reads here is the file's record layout. Every value takes one line, names and
    /// descriptions take three lines each, and a line that cannot be parsed throws instead of
    /// returning false.
    /// </summary>
    public bool Load(TextReader reader)
    {
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_id"))
        {
            return false;
        }
        _id = int.Parse(reader.ReadLine());

        for (int i = 0; i < _names.Length; ++i)
        {
            if (!AppHelper.DoesHaveMoreData(reader, "Skill::_names[" + i + "]"))
            {
                return false;
            }
            _names[i] = reader.ReadLine();
        }

        for (int i = 0; i < _descriptions.Length; ++i)
        {
            if (!AppHelper.DoesHaveMoreData(reader, "Skill::_descriptions[" + i + "]"))
            {
                return false;
            }
            _descriptions[i] = reader.ReadLine();
        }

        // Quickness
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_quicknessFixer"))
        {
            return false;
        }
        _quicknessFixer = int.Parse(reader.ReadLine());

        // 여러명 동시에 공격하는가? (낙뢰, 화산폭발 등)
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_bMassEffect"))
        {
            return false;
        }
        // bool.Parse accepts true or false in any letter case and throws on anything else.
        _bMassEffect = bool.Parse(reader.ReadLine());
        
        // 소모 마나
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_consumingMana"))
        {
            return false;
        }
        _consumingMana = int.Parse(reader.ReadLine());
        
        // 사용자 애니메이션
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_userAniName"))
        {
            return false;
        }
        _userAniName = reader.ReadLine();
        
        // 사용자 파티클
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_userParticlePath"))
        {
            return false;
        }
        // Stored already converted to a Resources path, so LoadResource can pass it straight to
        // Resources.Load.
        _userParticlePath = AppHelper.ConvertPathToResourcePath(reader.ReadLine());
        
        // 스킬 가능 거리
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_enabledRange"))
        {
            return false;
        }
        _enabledRange = int.Parse(reader.ReadLine());
        
        // 스킬 불가능 거리
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_disabledRange"))
        {
            return false;
        }
        _disabledRange = int.Parse(reader.ReadLine());
        
        // 스킬 범위
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::_skillRange"))
        {
            return false;
        }
        _skillRange = int.Parse(reader.ReadLine());
        
        // Skill Effects
        if (!AppHelper.DoesHaveMoreData(reader, "Skill::count"))
        {
            return false;
        }
        int tempCount = int.Parse(reader.ReadLine());
        // Effects are read only for a positive count. Each CreateAndLoad consumes its own lines
        // from the same reader, and a null result fails the skill.
        if (tempCount > 0)
        {
            _effects = new SkillEffect[tempCount];
            if (_effects == null)
            {
                Debug.Log("Failed: _effects = new SkillEffect[" + tempCount + "]");
                return false;
            }
            for (int i = 0; i < _effects.Length; ++i)
            {
                _effects[i] = SkillEffect.CreateAndLoad(reader);
                if (_effects[i] == null)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns false at the first asset that fails and keeps the ones already loaded; the null
    /// check on the prefab lets repeated calls skip reloading it.
    /// </summary>
    public bool LoadResource()
    {
        // Skill User Particle
        if ((_userParticlePath != string.Empty) && (_userParticlePrefab == null))
        {
            _userParticlePrefab = Resources.Load(_userParticlePath) as GameObject;
            if (_userParticlePrefab == null)
            {
                Debug.Log("Failed: _userParticlePrefab = Resources.Load(" + _userParticlePath + ") as GameObject");
                return false;
            }
        }

        // Skill Effects
        foreach (SkillEffect effect in _effects)
        {
            // Effects without screenplays have nothing to load.
            if (effect.Screenplays != null)
            {
                foreach (SkillScreenplay screenplay in effect.Screenplays)
                {
                    if (!screenplay.LoadResource())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// There is no reference count here, unlike DefChar: one call drops the particle prefab and all
    /// screenplay resources.
    /// </summary>
    public void ReleaseResource()
    {
        // Skill User
        _userParticlePrefab = null;

        // Skill Effects
        foreach (SkillEffect effect in _effects)
        {
            if (effect.Screenplays != null)
            {
                foreach (SkillScreenplay screenplay in effect.Screenplays)
                {
                    screenplay.ReleaseResource();
                }
            }
        }
    }

    /// <summary>
    /// Call this before a new sequence of Play calls so that index 0 works out the camera plan
    /// again.
    /// </summary>
    public void Ready()
    {
        // Effects
        foreach (SkillEffect effect in _effects)
        {
            effect.Ready();
        }

        _camMoveStatus = 0;
    }

    /// <summary>
    /// Returns the effect's own Play result. effectIndex must fall within the effects array, and
    /// targets must not be empty when index 0 is played.
    /// </summary>
    public bool Play(UnitInfo user, List<UnitInfo> targets, int effectIndex, BattleField field)
    {
        _currentEffect = effectIndex;

        if (effectIndex == 0)
        {
            // Status 0 means no plan yet; the first call with index 0 decides the plan, and it is
            // kept until Ready.
            if (_camMoveStatus == 0)
            {
                // Attacked Target이 인접해 있는 경우.
                if (IsNeighbor(user, targets[0]))
                {
                    // A neighbouring target needs no camera move, so later calls skip both
                    // branches.
                    _camMoveStatus = 2;
                }
                else
                {
                    // Attacked Target이 인접해 있지 않은 경우.
                    int minFrame = int.MaxValue;
                    // Finds the earliest frame among the screenplays that put a particle on the
                    // target: target particles that don't use the weapon slot, and skill target
                    // particles.
                    for (int i = 0; i < _effects[0].Screenplays.Length; ++i)
                    {
                        if (((_effects[0].Screenplays[i] is SkillScreenplayTargetParticle) &&
                            (!(_effects[0].Screenplays[i] as SkillScreenplayTargetParticle).DoesUseWeaponSlot)) ||
                            (_effects[0].Screenplays[i] is SkillScreenplaySkillTargetParticle))
                        {
                            if (minFrame > _effects[0].Screenplays[i].Frame)
                            {
                                minFrame = _effects[0].Screenplays[i].Frame;
                            }
                        }
                    }
                    // If nothing matched, minFrame stays int.MaxValue and the scheduled time lies
                    // far beyond any play, so the camera never moves; negative frames clamp to 0.
                    minFrame = minFrame <= 0 ? 0 : minFrame;

                    // A minFrame of 15 schedules the move 15 × 0.033 = 0.495 seconds from now.
                    _camMoveTime = Time.time + (minFrame * 0.033f);
                    _camMoveStatus = 1;
                }
            }
            else if (_camMoveStatus == 1 &&
                        Time.time >= _camMoveTime)
            {
                // Runs on later index-0 calls once the scheduled time has passed, pointing the
                // camera at the first target's vehicle position on each call.
                CameraController.Instance.TargetPos = targets[0].ArmedVehicleController.Transform.position;
            }
        }

        return _effects[effectIndex].Play(user, targets, this, field);
    }

}
