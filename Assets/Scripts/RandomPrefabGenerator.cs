/*
 * Spawns _count prefabs picked at random from _prefabs, spread evenly over _duration seconds and
 * at most one per frame. Each spawn sits at a random offset from this object, inside a box of size
 * _posRange or within a circle of _radius, and is turned by a random offset within plus or minus
 * _rotRange from this object's rotation, optionally reused for every spawn. With _isLocal set,
 * spawns become children and follow this object.
 */
using UnityEngine;

public class RandomPrefabGenerator : MonoBehaviour {
	
	[SerializeField]
	private GameObject[] _prefabs = null;
	[SerializeField]
	private int _count = 3;
	[SerializeField]
	private float _duration = 1.0f;
	[SerializeField]
	private Vector3 _posRange = Vector3.zero;
	[SerializeField]
	private Vector3 _rotRange = new Vector3(0, 180, 0);
	[SerializeField]
	private bool _doesUseSameRotation = false;
	[SerializeField]
	private bool _doesUseRadius = false;
	[SerializeField]
	private float  _radius = 0f;
	[SerializeField]
	private bool _isLocal = true;
	
	private Transform _transform = null;
	private bool _bRotationDecided = false;
	private Quaternion _rotation = Quaternion.identity;
	
	private float _nextAddTime = 0;
	private float _timeGap = 0;
	private int _addedCount = 0;
	
	void Start () {
		_transform = transform;
		// E.g. a count of 3 over 1 s gives a 0.33 s gap, so spawns land near 0.33, 0.67 and 1.0 s;
		// a count of 0 or less spawns nothing.
		_timeGap = _count > 0 ? _duration / _count : _duration;
		_nextAddTime = Time.time + _timeGap;
	}
	
	void Update () {
		if(_addedCount < _count && Time.time >= _nextAddTime) {
			Vector3 pos = _transform.position;
			Vector3 createPos;
			if (_doesUseRadius == true)
			{
				float randAngle = (Random.value * Mathf.PI) * 2.0f;
				// Each axis draws its own random scale, but |x| stays within radius times |cos|
				// and |z| within radius times |sin|, which keeps the point inside _radius on the
				// horizontal plane.
				createPos = new Vector3
					(
						pos.x + Mathf.Cos(randAngle) * _radius * Random.value,
						pos.y + Random.value * _posRange.y - _posRange.y * 0.5f,
						pos.z + Mathf.Sin(randAngle) * _radius * Random.value
					);
			}
			else
			{
				// Random.value spans 0 to 1, so subtracting half the range centres the offset: a
				// _posRange.x of 4 gives -2 to 2.
				createPos = new Vector3
					(
						pos.x + Random.value * _posRange.x - _posRange.x * 0.5f,
						pos.y + Random.value * _posRange.y - _posRange.y * 0.5f,
						pos.z + Random.value * _posRange.z - _posRange.z * 0.5f
					);
			}
			
			if(!_doesUseSameRotation || !_bRotationDecided) {
				Vector3 angle = _transform.rotation.eulerAngles;
				// Offsets span minus range to plus range; the default y range of 180 allows any
				// heading.
				_rotation = Quaternion.Euler(angle.x + Random.value * _rotRange.x * 2 - _rotRange.x,
					angle.y + Random.value * _rotRange.y * 2 - _rotRange.y,
					angle.z + Random.value * _rotRange.z * 2 - _rotRange.z);
				_bRotationDecided = true;
			}
			
			GameObject go = Instantiate(_prefabs[Random.Range(0, _prefabs.Length)],
				createPos, _rotation) as GameObject;
			if(_isLocal)
				go.transform.parent = _transform;
			
			_addedCount++;
			// Advances from the schedule rather than the current time, so after a late frame the
			// next spawn comes due sooner.
			_nextAddTime += _timeGap;
		}
	}
}
