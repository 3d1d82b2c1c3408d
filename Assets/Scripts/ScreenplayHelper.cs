/*
 * Defines skill effects that each add one integer line to what their base class reads, and skill
 * screenplay steps. A step's Start begins a visual or audio action for a user and its targets, and
 * CheckComplete reports when it is finished. Every Load calls base.Load before reading its own
 * lines, so data files list base fields first. Steps holding assets load them lazily in
 * LoadResource and drop them in ReleaseResource. The particle steps stay incomplete until the
 * spawned ParticleController calls back on destruction.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class SkillEffectDuration : SkillEffectSimple
{
    private int _duration = 0;

    public SkillEffectDuration()
    {
    }

    public int Duration
    {
        get { return _duration; }
    }

    /// <summary>
    /// Reads the SkillEffectSimple lines, then one duration line; int.Parse throws on a non-numeric
    /// line.
    /// </summary>
    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillEffectDuration::_duration"))
        {
            return false;
        }

        _duration = int.Parse(reader.ReadLine());

        return true;
    }
}

public class SkillEffectAbility : SkillEffectDuration
{
    private int _effectAbility = 0;

    public SkillEffectAbility()
    {
    }

    public int EffectAbility
    {
        get { return _effectAbility; }
    }

    /// <summary>
    /// Because it derives from SkillEffectDuration, it reads the simple lines, then duration, then
    /// this ability line.
    /// </summary>
    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillEffectAbility::_effectAbility"))
        {
            return false;
        }

        _effectAbility = int.Parse(reader.ReadLine());

        return true;
    }
}

public class SkillEffectRatio : SkillEffectSimple
{
    private int _ratio = 0;

    public SkillEffectRatio()
    {
    }

    public int Ratio
    {
        get { return _ratio; }
    }

    /// <summary>
    /// Reads the SkillEffectSimple lines, then one ratio line.
    /// </summary>
    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillEffectRatio::_ratio"))
        {
            return false;
        }

        _ratio = int.Parse(reader.ReadLine());

        return true;
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayFadeout : SkillScreenplay
{
    public SkillScreenplayFadeout()
    {
    }

    /// <summary>
    /// Moves the user, every target and their UnitInfoController transforms onto the fight unit
    /// layer, then switches the main camera off and the fight camera on.
    /// </summary>
    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        AppHelper.ChangeLayersInChildren(user.ArmedVehicleController.Transform, FightCamController.Instance.FightUnitLayer);
        AppHelper.ChangeLayersInChildren(user.ArmedVehicleController.UnitInfoController.Transform, FightCamController.Instance.FightUnitLayer);

        foreach (UnitInfo targetUnitInfo in targets)
        {
            AppHelper.ChangeLayersInChildren(targetUnitInfo.ArmedVehicleController.Transform, FightCamController.Instance.FightUnitLayer);
            AppHelper.ChangeLayersInChildren(targetUnitInfo.ArmedVehicleController.UnitInfoController.Transform, FightCamController.Instance.FightUnitLayer);
        }

        CameraController.Instance.Enable(false);
        FightCamController.Instance.Enable(true);
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayUserAnimation : SkillScreenplay
{
    public SkillScreenplayUserAnimation()
    {
    }

    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        // Plays the animation named by the skill on the user.
        user.ArmedVehicleController.AniController.SetAnimation(skill.UserAniName);
    }

    /// <summary>
    /// Completes once the user has no one-shot animation running, or no animation at all. It then
    /// hides the magic circle, and only if nothing is playing does it restore the base animation.
    /// Example: a looping animation still playing counts as complete, and the base animation is not
    /// restarted.
    /// </summary>
    public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
    {
        if (!user.ArmedVehicleController.AniController.IsPlayingNoLoop() || !user.ArmedVehicleController.AniController.IsPlaying())
        {
            MagicCircleController.Instance.Show(false, 0, user);

            if (!user.ArmedVehicleController.AniController.IsPlaying())
            {
                user.ArmedVehicleController.AniController.PlayBaseAnimation();
            }

            return true;
        }

        return false;
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayTargetAnimation : SkillScreenplay
{
    private string _aniName = string.Empty;

    public SkillScreenplayTargetAnimation()
    {
    }

    public string AniName
    {
        get { return _aniName; }
    }

    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayTargetAnimation::_aniName"))
        {
            return false;
        }

        // The animation name line follows the base screenplay lines.
        _aniName = reader.ReadLine();

        return true;
    }

    /// <summary>
    /// Paired with the increment in Start, this keeps MissCount equal to the number of live miss
    /// particles carrying this callback.
    /// </summary>
    private void OnMissDestroyed()
    {
        SceneResourceCon.Instance.MissCount--;
    }

    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        foreach (UnitInfo targetUnitInfo in targets)
        {
            // Targets that were hit (Stimulation above 0) get the animation, and all targets do
            // when IsPlayOnMiss is set.
            if (IsPlayOnMiss || (targetUnitInfo.Stimulation > 0))
            {
                if (!targetUnitInfo.ArmedVehicleController.AniController.SetAnimation(_aniName))
                {
                    Debug.Log("Could not play animation " + _aniName +
                              " [" + skill.Name + "] Unit: " + targetUnitInfo.DefChar.Name);
                }

                // The critical effect plays only during the skill's first effect, and only once
                // per target because of IsCriticalPlayed. It spawns half the unit's Lift above its
                // feet and shakes the camera for 0.8.
                if (targetUnitInfo.DoesHitCritical && !targetUnitInfo.IsCriticalPlayed &&
                    (skill.CurrentEffect == 0))
                {
                    Vector3 vPosFeet = targetUnitInfo.ArmedVehicleController.Transform.position;
                    vPosFeet.y += (targetUnitInfo.ArmedVehicleController.UnitInfoController.Lift * 0.5f);
                    Object.Instantiate(SceneResourceCon.Instance.CriticalPrefab, vPosFeet, Quaternion.identity);

                    CameraController.Instance.SetShakeWhile(0.8f);

                    targetUnitInfo.IsCriticalPlayed = true;
                } // if (targetUnitInfo.DoesHitCritical && !targetUnitInfo.IsCriticalPlayed)
            }

            // A target with Stimulation 0 gets one miss marker, guarded by IsMissPlayed. It is
            // counted only when the marker has a ParticleController, so each increment has a
            // matching callback.
            if (targetUnitInfo.Stimulation == 0 && !targetUnitInfo.IsMissPlayed)
            {
                Vector3 vPosFeet = targetUnitInfo.ArmedVehicleController.Transform.position;
                vPosFeet.y += (targetUnitInfo.ArmedVehicleController.UnitInfoController.Lift * 0.5f);
                GameObject go = Object.Instantiate(SceneResourceCon.Instance.MissPrefab, vPosFeet, Quaternion.identity) as GameObject;

                if (go != null)
                {
                    ParticleController particleController = go.GetComponent<ParticleController>();

                    if (particleController != null)
                    {
                        particleController.OnDestroyCallback = OnMissDestroyed;
                        SceneResourceCon.Instance.MissCount++;
                    }
                }
                
                targetUnitInfo.IsMissPlayed = true;
            }
        } // foreach (UnitInfo targetUnitInfo in targets)

        ////////
        // Push
        if ((skill.CurrentEffect == 0) &&
            (skill.Effects[skill.CurrentEffect] is SkillEffectAttackWithPush) &&
            (targets.Count == 1))
        {
            // A push happens only during the first effect of an attack-with-push skill, with
            // exactly one target that was hit. The target moves one cell further along the
            // direction from the user's cell to its own, and only when that cell is empty. kLength
            // means no direction was found.
            if (targets[0].Stimulation > 0)
            {
                DirDefs.CharDir dir = DirDefs.GetDir(user.PosX, user.PosY, targets[0].PosX, targets[0].PosY);

                if (dir != DirDefs.CharDir.kLength)
                {
                    int posX = targets[0].PosX + DirDefs.DirX(dir);
                    int posY = targets[0].PosY + DirDefs.DirY(dir);

                    if (field.IsEmpty(posX, posY))
                    {
                        // The grid is updated before the target starts moving, so the old cell is
                        // free and the new cell is occupied from this frame.
                        field.SetObstacle(targets[0].PosX, targets[0].PosY, BattleField.ObstacleKind.kNone);
                        // The pushed target keeps its own side on the new cell.
                        field.SetObstacle(posX, posY, (targets[0] is Player) ? BattleField.ObstacleKind.kPlayer : BattleField.ObstacleKind.kEnemy);

                        // Adding 0.5 aims at the centre of the new cell.
                        targets[0].ArmedVehicleController.SetTargetPos(new Vector3(posX + 0.5f, 0.0f, posY + 0.5f),
                                                                       true, 10.0f);
                    }
                } // if (dir != DirDefs.CharDir.kLength)
            } // if (targets[0].Stimulation > 0)
        } // if ((skill.CurrentEffect == 0) && ...
    }

    /// <summary>
    /// Completes only when no target is still playing a one-shot animation.
    /// </summary>
    public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
    {
        bool bResult = true;

        foreach (UnitInfo targetUnitInfo in targets)
        {
            if (targetUnitInfo.ArmedVehicleController.AniController.IsPlayingNoLoop())
            {
                bResult = false;
                break;
            }
        }

        return bResult;
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayUserParticle : SkillScreenplay
{
    private bool _bCompleted = false;

    public SkillScreenplayUserParticle()
    {
    }

    /// <summary>
    /// Start marks the step complete first and clears that flag only after a particle is spawned
    /// and its callback is attached. If the skill has no prefab, all targets evaded without
    /// IsPlayOnMiss, or creation fails, the step completes at once. Example: two targets, one
    /// evaded and one not, spawns the particle.
    /// </summary>
    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        _bCompleted = true;

        bool bCheck = IsPlayOnMiss;

        if (!bCheck)
        {
            foreach (UnitInfo targetUnitInfo in targets)
            {
                if (!targetUnitInfo.IsEvaded)
                {
                    bCheck = true;
                    break;
                }
            }
        }

        if (skill.UserParticlePrefab != null && bCheck)
        {
            GameObject go = Object.Instantiate(skill.UserParticlePrefab, user.ArmedVehicleController.Transform.position,
                user.ArmedVehicleController.Transform.rotation) as GameObject;

            if (go == null)
            {
                Debug.Log("Could not create an user particle [" + skill.Name + "]");
                return;
            }

            ParticleController particleController = go.GetComponent<ParticleController>();

            if (particleController == null)
            {
                Debug.Log("Failed: particleController = go.GetComponent<ParticleController>()");
                return;
            }

            particleController.OnDestroyCallback = OnParticleDestroyed;

            _bCompleted = false;
        } // if (skill.UserParticlePrefab != null && bCheck)
    }

    public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
    {
        return _bCompleted;
    }

    /// <summary>
    /// Called by the ParticleController when the particle is destroyed, which releases
    /// CheckComplete.
    /// </summary>
    private void OnParticleDestroyed()
    {
        _bCompleted = true;
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayPlaySound : SkillScreenplay
{
    private AudioClip _clip;
    private string _path = string.Empty;

    public SkillScreenplayPlaySound()
    {
    }

    public AudioClip Clip
    {
        get { return _clip; }
    }

    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayPlaySound::_path"))
        {
            return false;
        }

        // Only the converted sound path is stored here; the clip itself loads in LoadResource.
        _path = AppHelper.GetSoundPath(reader.ReadLine());

        return true;
    }

    /// <summary>
    /// Loads only while _clip is null, so repeated calls reuse the clip until ReleaseResource
    /// clears it.
    /// </summary>
    public override bool LoadResource()
    {
        if (_clip == null)
        {
            _clip = SoundCon.Instance.Load(_path);

            if (_clip == null)
            {
                Debug.Log("Failed: _clip = SoundCon.Instance.Load(" + _path + ")");
                return false;
            }
        }

        return true;
    }

    public override void ReleaseResource()
    {
        _clip = null;
    }

    /// <summary>
    /// Plays the clip at most once per Start, when sound is on and at least one target was hit, or
    /// any target exists with IsPlayOnMiss set.
    /// </summary>
    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        if (GameSettings.IsPlayingSound)
        {
            foreach (UnitInfo targetUnitInfo in targets)
            {
                if (IsPlayOnMiss || (targetUnitInfo.Stimulation > 0))
                {
                    SoundCon.Instance.PlaySound(_clip);
                    break;
                }
            }
        }
    }
}

//------------------------------------------------------------------------------
public class SkillScreenplayUserParticleEx : SkillScreenplay
{
    private string _path;
    private GameObject _particlePrefab;
    private bool _bUseWeaponSlot = false;
    private bool _bCompleted = false;

    public SkillScreenplayUserParticleEx()
    {
    }

    public GameObject ParticlePrefab
    {
        get { return _particlePrefab; }
    }

    public bool DoesUseWeaponSlot
    {
        get { return _bUseWeaponSlot; }
    }

    public override bool Load(TextReader reader)
    {
        if (!base.Load(reader))
        {
            return false;
        }

        if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayUserParticleEx::_path"))
        {
            return false;
        }

        // The path is converted into a Resources path here, and the prefab is loaded later in
        // LoadResource.
        _path = AppHelper.ConvertPathToResourcePath(reader.ReadLine());

        if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayUserParticleEx::_bUseWeaponSlot"))
        {
            return false;
        }

        // bool.Parse accepts "true" or "false" in any letter case and throws on anything else.
        _bUseWeaponSlot = bool.Parse(reader.ReadLine());

        return true;
    }
    
    public override bool LoadResource()
    {
        if (_particlePrefab == null)
        {
            _particlePrefab = Resources.Load(_path) as GameObject;

            if (_particlePrefab == null)
            {
                Debug.Log("Failed: _particlePrefab = Resources.Load(" + _path + ") as GameObject");
                return false;
            }
        }

        return true;
    }

    public override void ReleaseResource()
    {
        _particlePrefab = null;
    }

    /// <summary>
    /// Works like SkillScreenplayUserParticle, but spawns the prefab loaded by LoadResource. With
    /// _bUseWeaponSlot set, it spawns at the weapon particle slot; otherwise it spawns at the
    /// unit's position, always with the unit's rotation.
    /// </summary>
    public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
    {
        _bCompleted = true;

        bool bCheck = IsPlayOnMiss;

        if (!bCheck)
        {
            foreach (UnitInfo targetUnitInfo in targets)
            {
                if (!targetUnitInfo.IsEvaded)
                {
                    bCheck = true;
                    break;
                }
            }
        }

        if (bCheck)
        {
            GameObject go;

            if (_bUseWeaponSlot)
            {
                go = Object.Instantiate(_particlePrefab, user.ArmedVehicleController.UnitSlotRegistry.WeaponSlotRegistry.ParticleSlot.position,
                    user.ArmedVehicleController.Transform.rotation) as GameObject;
            }
            else
            {
                go = Object.Instantiate(_particlePrefab, user.ArmedVehicleController.Transform.position,
                    user.ArmedVehicleController.Transform.rotation) as GameObject;
            }

            if (go == null)
            {
                Debug.Log("Could not create a user particle ex [" + skill.Name + "]");
                return;
            }

            ParticleController particleController = go.GetComponent<ParticleController>();

            if (particleController == null)
            {
                Debug.Log("Failed: particleController = go.GetComponent<ParticleController>()");
                return;
            }

            particleController.OnDestroyCallback = OnParticleDestroyed;

            _bCompleted = false;
        } // if (bCheck)
    }

    public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
    {
        return _bCompleted;
    }

    /// <summary>
    /// Releases CheckComplete when the spawned particle is destroyed.
    /// </summary>
    private void OnParticleDestroyed()
    {
        _bCompleted = true;
    }
}
