/*
 * Keeps a fixed pool of floating-number objects made from a prefab and shows them in batches that
 * fade out together. Startup must run first to build a pool of max instances. Clear resets the
 * batch and restores full alpha, and AddPoint shows the next free instance. Update lowers alpha by
 * 0.8 per second and, once it reaches zero, hides every shown point and empties the batch.
 */
using UnityEngine;

public class PointGroupController : MonoBehaviour
{
	/// <summary>
	/// Index into _materials: 0 heal and 1 damage are passed as literals.
	/// </summary>
	public enum PointKind
	{
		kPoison = 2,
	}

	private static PointGroupController _instance;
	
	[SerializeField]
	private Material[] _materials;
	[SerializeField]
	private GameObject _prefab;

	private PointController[] _points;
	private int _current;
	/// <summary>
	/// Shared fade level for the whole batch, from 1 after Clear down to 0.
	/// </summary>
	private float _alpha;

	public static PointGroupController Instance
	{
		get { return _instance; }
	}

	public bool IsActivated
	{
		// True while a batch is on screen; Update sets _current back to zero when the fade ends.
		get { return _current != 0; }
	}
	
	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (_current > 0)
		{
			// Starting from 1.0, alpha reaches zero after 1.25 seconds, e.g. about 0.987 after one
			// 16 ms frame.
			_alpha -= 0.8f * Time.deltaTime;

			if (_alpha <= 0)
			{
				for (int i = 0; i < _current; i++)
				{
					_points[i].Enable(false);
				}

				_current = 0;
			}
			else
			{
				// Alpha is written to the material assets in _materials, so every renderer that
				// uses one of them fades at the same time.
				foreach (Material material in _materials)
				{
					Color color = material.color;
					material.color = new Color(color.r, color.g, color.b, _alpha);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns false at the first instance that fails to instantiate or lacks a PointController.
	/// Instances created before that point remain parented under this object.
	/// </summary>
	public bool Startup(int max)
	{
		_points = new PointController[max];

		if (_points == null)
		{
			Debug.Log("Failed: _points = new PointController[" + max + "]");
			return false;
		}
		
		for (int i = 0; i < _points.Length; i++)
		{
			GameObject go = Instantiate(_prefab) as GameObject;
			
			if (go == null)
			{
				Debug.Log("Failed: go = Instantiate(_prefab) as GameObject");
				return false;
			}

			_points[i] = go.GetComponent<PointController>();

			if (_points[i] == null)
			{
				Debug.Log("Failed: _points[" + i + "] = go.GetComponent<PointController>()");
				return false;
			}
			
			go.transform.parent = transform;
		}
		
		return true;
	}

	/// <summary>
	/// Call this before starting a new batch. Otherwise _alpha may still be at or below zero from
	/// the last fade, and the next Update would hide the new points at once.
	/// </summary>
	public void Clear()
	{
		_current = 0;

		foreach (Material material in _materials)
		{
			Color color = material.color;
			material.color = new Color(color.r, color.g, color.b, 1.0f);
		}

		_alpha = 1.0f;
	}
	
	/// <summary>
	/// Takes the next unused slot. More calls than the Startup max since the last Clear or fade end
	/// would index past the pool array.
	/// </summary>
	public void AddPoint(float x, float y, float z, int point, int matIndex)
	{
		_points[_current].Show(x, y, z, point, matIndex);
		_current++;
	}
}
