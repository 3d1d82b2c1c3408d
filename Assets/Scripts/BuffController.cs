/*
 * Spins this object around the Y axis at 360 degrees per second while at least one of its particle
 * objects is active. _enableCount tracks how many are active.
 */
using UnityEngine;

public class BuffController : MonoBehaviour {
	
	// extern monster(enemy)
	[SerializeField] private GameObject[] _particles = null;
	
	private Transform _transform = null;
	
	private float _yAngle = 0f;
	private int _enableCount = 0;
	
	//=============================================
	
	private void Awake()
	{
		_transform = transform;
	}
	
	void Start ()
	{
		foreach(GameObject p in _particles)
			p.SetActive(false);
		_enableCount = 0;
	}
	
	void Update ()
	{
		if(_enableCount > 0)
		{
			_yAngle += 4f * 90.0f * Time.deltaTime;
			_yAngle = (_yAngle >= 360f) ? (_yAngle - 360f) : _yAngle;
			_transform.rotation = Quaternion.Euler(0, _yAngle, 0);
		}
	}
	
	#region API
	
	public void Enable(int index, bool bEnabled)
	{
		if(bEnabled == true)
		{
			// The count changes only when the active state actually flips, so repeated calls with
			// the same value are not counted twice.
			if(_particles[index].activeSelf == false)
			{
				_particles[index].SetActive(bEnabled);
				++_enableCount;
			}
		}
		else
		{
			if(_particles[index].activeSelf == true)
			{
				_particles[index].SetActive(bEnabled);
				--_enableCount;
			}
		}
	}
	#endregion
}
