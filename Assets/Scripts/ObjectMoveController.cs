/*
 * Moves its object every frame by _velocity units per second, along its own axes when _isLocal is
 * set or world axes otherwise; Start caches the transform.
 */
using UnityEngine;

public class ObjectMoveController : MonoBehaviour {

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
			_transform.Translate(_velocity * Time.deltaTime);
		else
			_transform.Translate(_velocity * Time.deltaTime, Space.World);
	}
	
}
