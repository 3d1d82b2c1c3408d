/*
 * Plays one clip picked at random from _aniList on the attached Animation component and gives it a
 * random speed between _minSpeed and _maxSpeed.
 */
using UnityEngine;

public class AniRandomizer : MonoBehaviour {

	[SerializeField]
	private AnimationClip[] _aniList = null;
	[SerializeField]
	private float _minSpeed = 0f;
	[SerializeField]
	private float _maxSpeed = 0f;

	void Start () {
		int index = Random.Range(0, _aniList.Length);
		animation.Play(_aniList[index].name);
		animation[_aniList[index].name].speed = Random.Range(_minSpeed, _maxSpeed);
	}
	
}
