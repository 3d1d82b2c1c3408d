using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads its lines as SkillScreenplayUserParticleEx does (the particle's Unity path, then the
/// weapon-slot bool), but spawns its particle at each target that did not evade (or at every
/// target when IsPlayOnMiss is set), or once at the user's weapon slot when the weapon-slot flag is
/// set. It completes when every spawned particle has been destroyed.
/// </summary>
public class SkillScreenplayTargetParticle : SkillScreenplayUserParticleEx
{
	private int _aliveCount = 0;

	public SkillScreenplayTargetParticle()
	{
	}

	public override void Start(UnitInfo user, List<UnitInfo> targets, Skill skill, BattleField field)
	{
		_aliveCount = 0;

		foreach (UnitInfo targetUnitInfo in targets)
		{
			if (IsPlayOnMiss || !targetUnitInfo.IsEvaded)
			{
				if (DoesUseWeaponSlot)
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
		GameObject go = Object.Instantiate(ParticlePrefab, position, rotation) as GameObject;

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
