/*
 * Exposes one inspector-assigned transform, the particle slot, for other code.
 */
using UnityEngine;

public class WeaponSlotRegistry : MonoBehaviour {
	[SerializeField] private Transform _particleSlot;

	public Transform ParticleSlot {
		get { return _particleSlot; }
	}
}
