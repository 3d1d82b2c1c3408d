using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Spawns its own particle once, at the skill's chosen target (targets[0], the centre of a mass
/// skill), if IsPlayOnMiss is set or any target did not evade. One line after the base fields: the
/// particle's Unity path. It completes when the particle has been destroyed.
/// </summary>
public class SkillScreenplaySkillTargetParticle : SkillScreenplay
{
	private string _path;
	private GameObject _particlePrefab;
	private bool _bCompleted = false;

	public SkillScreenplaySkillTargetParticle()
	{
	}

	public override bool Load(TextReader reader)
	{
		if (!base.Load(reader))
		{
			return false;
		}

		if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplaySkillTargetParticle::_path"))
		{
			return false;
		}

		_path = AppHelper.ConvertPathToResourcePath(reader.ReadLine());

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
			GameObject go = Object.Instantiate(_particlePrefab, targets[0].ArmedVehicleController.Transform.position,
				user.ArmedVehicleController.Transform.rotation) as GameObject;

			if (go == null)
			{
				Debug.Log("Could not create a skill target particle [" + skill.Name + "]");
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
		}
	}

	public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
	{
		return _bCompleted;
	}

	private void OnParticleDestroyed()
	{
		_bCompleted = true;
	}
}
