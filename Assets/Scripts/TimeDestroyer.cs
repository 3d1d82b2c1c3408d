/*
 * Removes its GameObject at once in the first frame at least _destroyTime seconds after Start.
 */
using UnityEngine;

public class TimeDestroyer : MonoBehaviour {

	private float _targetTime = 0f;
	
	[SerializeField]
	private	float _destroyTime = 1f;
	
	void Start () {
		_targetTime = Time.time + _destroyTime;
	}
	
	void Update () {
		if(Time.time >= _targetTime) {
			DestroyImmediate(gameObject);
		}
	}
}
