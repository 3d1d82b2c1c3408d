/*
 * Slides a panel between its hidden position and the world origin, which counts as the shown
 * position. `Show` picks a per-frame step that `Update` runs. Each step fires the moving callback.
 * Controls are disabled for the whole slide and re-enabled only on arrival at the origin.
 * Subclasses hook `EnableControls`, `OnAppeared` and `OnDisappeared`, and a finished hide
 * deactivates the object. With `_autoHide` the panel starts hidden and inactive.
 */
using UnityEngine;

public class SlidingController : MonoBehaviour
{
	[SerializeField]
	protected Vector3 _hidePos;

	protected Vector3 _currentPos;
	protected Vector3 _showVelocity;
	protected Vector3 _hideVelocity;
	protected Transform _transform;
	protected OnWhateverDelegate OnUpdate;
	protected OnWhateverDelegate OnMoving;
	[SerializeField]
	protected float _slideSpeed = 3f;
	[SerializeField]
	protected bool _autoHide = true;

	public Transform Transform {
		get { return _transform; }
	}

	public bool IsPresent {
		get { return gameObject.activeSelf; }
	}

	public bool IsAppeared {
		// True only when the position is exactly the origin, which `Vector3Helper.Move` reaches by
		// clamping.
		get { return _currentPos == Vector3.zero; }
	}

	public float SlideSpeed {
		get { return _slideSpeed; }
		set {
			_slideSpeed = value;
			// Both velocities are rebuilt so a new speed applies to the next slide; one already
			// running keeps its old velocity.
			_showVelocity = Vector3Helper.GetVelocity(_hidePos, Vector3.zero, _slideSpeed);
			_hideVelocity = Vector3Helper.GetVelocity(Vector3.zero, _hidePos, _slideSpeed);
		}
	}

	public OnWhateverDelegate OnMovingCallback {
		set { OnMoving = value; }
	}

	protected void Start()
	{
		_transform = transform;
		_showVelocity = Vector3Helper.GetVelocity(_hidePos, Vector3.zero, _slideSpeed);
		_hideVelocity = Vector3Helper.GetVelocity(Vector3.zero, _hidePos, _slideSpeed);
		if (_autoHide)
		{
			_currentPos = _hidePos;
			_transform.position = _currentPos;
			EnableControls(false);
			gameObject.SetActive(false);
		}
	}

	protected void Update()
	{
		if (OnUpdate != null) { OnUpdate(); }
	}
	
	private void OnUpdateAppear()
	{
		_currentPos = Vector3Helper.Move(_currentPos, Vector3.zero, _showVelocity);
		_transform.position = _currentPos;
		if (OnMoving != null) { OnMoving(); }
		if (_currentPos == Vector3.zero)
		{
			// Clearing `OnUpdate` stops stepping; `EnableControls`/`OnAppeared` then run once.
			OnUpdate = null;
			EnableControls(true);
			OnAppeared();
		}
	}

	private void OnUpdateDisappear()
	{
		_currentPos = Vector3Helper.Move(_currentPos, _hidePos, _hideVelocity);
		_transform.position = _currentPos;
		if (OnMoving != null) { OnMoving(); }
		if (_currentPos == _hidePos)
		{
			OnUpdate = null;
			Enable(false);
			OnDisappeared();
		}
	}

	protected virtual void Enable(bool bEnable)
	{
		gameObject.SetActive(bEnable);
	}

	protected virtual void EnableControls(bool bEnabled)
	{
	}

	protected virtual void OnAppeared()
	{
	}

	protected virtual void OnDisappeared()
	{
	}

	protected void Show(bool bShow)
	{
		if (bShow)
		{
			// The object is activated first because `Update`, which drives the slide, does not run
			// while it is inactive.
			Enable(true);
			OnUpdate = OnUpdateAppear;
		}
		else
		{
			OnUpdate = OnUpdateDisappear;
		}
		EnableControls(false);
	}
}
