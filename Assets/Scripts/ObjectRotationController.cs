/*
 * Spins its object every frame by _velocity degrees per second about each axis, in local or world
 * space per _isLocal; Start caches the transform.
 */
using UnityEngine;

public class ObjectRotationController : MonoBehaviour {

	[SerializeField]
	private Vector3 _velocity = Vector3.zero;
	[SerializeField]
	private bool _isLocal = false;

	private Transform _transform = null;

	void Start () {
		_transform = transform;
	}
	
	void Update () {
		if(_isLocal)
			_transform.Rotate(_velocity * Time.deltaTime);
		else
			_transform.Rotate(_velocity * Time.deltaTime, Space.World);
	}
	
}
