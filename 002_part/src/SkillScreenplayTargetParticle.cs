using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Spawns its own particle at each target that did not evade (or at every target when IsPlayOnMiss
/// is set), or once at the user's weapon slot when the weapon-slot flag is set. Lines after the
/// base fields: the particle's Unity path, then the weapon-slot bool. It completes when every
/// spawned particle has been destroyed.
/// </summary>
public class SkillScreenplayTargetParticle : SkillScreenplay
{
	private string _path;
	private GameObject _particlePrefab;
	private bool _bUseWeaponSlot = false;
	private int _aliveCount = 0;

	public SkillScreenplayTargetParticle()
	{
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

		if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayTargetParticle::_path"))
		{
			return false;
		}

		_path = AppHelper.ConvertPathToResourcePath(reader.ReadLine());

		if (!AppHelper.DoesHaveMoreData(reader, "SkillScreenplayTargetParticle::_bUseWeaponSlot"))
		{
			return false;
		}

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

	public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
	{
		_aliveCount = 0;

		foreach (UnitInfo targetUnitInfo in targets)
		{
			if (IsPlayOnMiss || !targetUnitInfo.IsEvaded)
			{
				if (_bUseWeaponSlot)
				{
					Spawn(user.ArmedVehicleController.UnitSlotRegistry.WeaponSlotRegistry.ParticleSlot.position,
						user.ArmedVehicleController.Transform.rotation, skill);
					break;
				}

				Spawn(targetUnitInfo.ArmedVehicleController.Transform.position,
					user.ArmedVehicleController.Transform.rotation, skill);
			}
		}
	}

	private void Spawn(Vector3 position, Quaternion rotation, Skill skill)
	{
		GameObject go = Object.Instantiate(_particlePrefab, position, rotation) as GameObject;

		if (go == null)
		{
			Debug.Log("Could not create a target particle [" + skill.Name + "]");
			return;
		}

		ParticleController particleController = go.GetComponent<ParticleController>();

		if (particleController == null)
		{
			Debug.Log("Failed: particleController = go.GetComponent<ParticleController>()");
			return;
		}

		particleController.OnDestroyCallback = OnParticleDestroyed;

		_aliveCount++;
	}

	public override bool CheckComplete(UnitInfo user, List<UnitInfo> targets)
	{
		return _aliveCount == 0;
	}

	private void OnParticleDestroyed()
	{
		_aliveCount--;
	}
}
