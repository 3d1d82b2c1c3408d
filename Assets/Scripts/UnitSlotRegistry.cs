/*
 * Attaches weapon and range-particle transforms to fixed slot transforms on a unit. It also keeps
 * the WeaponSlotRegistry of the main weapon and the sub weapon. Player weapons are reparented and
 * their registry is read from the weapon itself. Monster registries are assigned directly, without
 * moving anything.
 */
using UnityEngine;

public class UnitSlotRegistry : MonoBehaviour
{
	[SerializeField] private Transform _weaponSlot;
	[SerializeField] private Transform _subWeaponSlot;
	[SerializeField] private Transform _rangeParticleSlot;
	
	private WeaponSlotRegistry _weaponSlotRegistry;
	private WeaponSlotRegistry _subWeaponSlotRegistry;
	
	//========================================================
	
	public WeaponSlotRegistry WeaponSlotRegistry {
		get { return _weaponSlotRegistry; }
	}
	
	public WeaponSlotRegistry SubWeaponSlotRegistry {
		get { return _subWeaponSlotRegistry; }
	}
	
	//========================================================
	
	public void RegisterWeapon(Transform weapon)
	{
		// Parenting the weapon and then zeroing its local position and rotation snaps it onto the
		// slot. A weapon without a WeaponSlotRegistry leaves the cached registry null, replacing
		// any earlier one.
		weapon.parent = _weaponSlot;
		weapon.localPosition = Vector3.zero;
		weapon.localRotation = Quaternion.identity;
		
		_weaponSlotRegistry = weapon.GetComponent(typeof(WeaponSlotRegistry)) as WeaponSlotRegistry;
		if(_weaponSlotRegistry ==  null)
		{
			Debug.Log("The weapon(" + weapon.name + ") doesn't have WeaponSlotRegistry component.");
		}
	}
	
	public void RegisterSubWeapon(Transform weapon)
	{
		weapon.parent = _subWeaponSlot;
		weapon.localPosition = Vector3.zero;
		weapon.localRotation = Quaternion.identity;
		
		_subWeaponSlotRegistry = weapon.GetComponent(typeof(WeaponSlotRegistry)) as WeaponSlotRegistry;
		if(_subWeaponSlotRegistry ==  null)
		{
			Debug.Log("The weapon(" + weapon.name + ") doesn't have WeaponSlotRegistry component.");
		}
	}
	
	public void ClearWeaponSlotRegistries()
	{
		// Only the cached references are dropped; the weapons stay parented to their slots.
		_weaponSlotRegistry = null;
		_subWeaponSlotRegistry = null;
	}
	
	public void RegisterRangeParticle(Transform particle)
	{
		particle.parent = _rangeParticleSlot;
		// Unlike the weapon registrations, this leaves the particle's rotation as it was.
		particle.localPosition = Vector3.zero;
	}
	
	// for monster
	public void RegisterEnemyWeapon(WeaponSlotRegistry registry)
	{
		_weaponSlotRegistry = registry;
	}
	
	public void RegisterEnemySubWeapon(WeaponSlotRegistry registry)
	{
		_subWeaponSlotRegistry = registry;
	}
}
