/*
 * After base setup, registers the serialized main and sub weapons with the inherited slot registry
 * when unit info exists.
 */
using UnityEngine;

public class EnemyController : ArmedVehicleController
{
	[SerializeField]
	private WeaponSlotRegistry _mainWeapon;
	[SerializeField]
	private WeaponSlotRegistry _subWeapon;

	protected void Awake()
	{
		base.Awake();
		if (_unitInfoController != null)
		{
			_unitSlotRegistry.RegisterEnemyWeapon(_mainWeapon);
			_unitSlotRegistry.RegisterEnemySubWeapon(_subWeapon);
		}
	}
}
