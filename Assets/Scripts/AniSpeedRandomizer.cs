/*
 * Once at start, sets the default clip's playback speed to a random value between _min and _max.
 */
using UnityEngine;

public class AniSpeedRandomizer : MonoBehaviour {

	[SerializeField]
	private float _min = 0f;
	[SerializeField]
	private float _max = 0f;

	void Start () {
		animation[animation.clip.name].speed = Random.Range(_min, _max);
	}
	
}
