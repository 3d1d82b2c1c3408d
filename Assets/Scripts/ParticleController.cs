using UnityEngine;

/// <summary>
/// Sits on an effect prefab. When the effect ends, _lifeTime seconds after Start, it calls
/// OnDestroyCallback once and removes its GameObject; the screenplays, the level-up sequence and
/// the cut-scene particles wait on that callback.
/// </summary>
public class ParticleController : MonoBehaviour {

	[SerializeField]
	private float _lifeTime = 1f;

	private float _endTime = 0f;
	private OnWhateverDelegate _onDestroyCallback = null;

	public OnWhateverDelegate OnDestroyCallback {
		set { _onDestroyCallback = value; }
	}

	void Start () {
		_endTime = Time.time + _lifeTime;
	}

	void Update () {
		if(Time.time >= _endTime) {
			OnWhateverDelegate callback = _onDestroyCallback;
			// Cleared first so that the callback fires only once.
			_onDestroyCallback = null;
			enabled = false;
			if(callback != null) {
				callback();
			}
			Destroy(gameObject);
		}
	}
}
