/*
 * Drives a single scene camera that looks down at a fixed 40° pitch and sits `_distance` back
 * along its forward axis from a smoothed focus point. Callers set a goal (a transform to follow or
 * a fixed position), a zoom distance, a compass direction or a shake. `LateUpdate` then eases the
 * actual distance, yaw and focus toward those goals each frame. It rebuilds the camera position
 * only when one of them changed. Other code reaches the camera through the static `Instance` set
 * in `Awake`, and terrain height comes from `MapController.Instance`.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Yaw angles indexed by `(int)DirDefs.CamDir`, so the order must match that enum's first four
	/// members; passing `kLength` would index past the end.
	/// </summary>
	private static readonly float[] Y_ROT = { 225f, 315f, 45f, 135f };

	[SerializeField]
	private Transform _targetTransform;
	[SerializeField]
	private Vector3 _targetPos = new Vector3(5.5f, 0f, 5.5f);
	[SerializeField]
	private float _speed = 10f;
	[SerializeField]
	private Vector2 _distanceRange = new Vector2(10f, 20f);
	[SerializeField]
	private float _distance = 15f;
	[SerializeField]
	private float _rotationPerSec = 360f;
	[SerializeField]
	private BloomAndLensFlares _hdr;

	private static CameraController _instance;
	private Transform _transform;

	/// <summary>
	/// Smoothed focus the camera actually looks at; it chases `_targetPos` or `_targetTransform` at
	/// `_velocity`, and when `_velocity` is zero it snaps to the goal on the next `LateUpdate`.
	/// </summary>
	private Vector3 _currentTargetPos;
	private Vector3 _velocity;

	private DirDefs.CamDir _currentDir;
	private float _yRotation = Y_ROT[0];
	private float _targetYRot;
	private float _yRotVelocity;

	private float _targetDistance;

	private bool _bShake;
	private Vector3 _posShaker;
	private float _nextShakeChangeTime;
	private bool _bShakeTimeControl;
	private float _shakeStopTime;

	/// <summary>
	/// While set, the focus moves in full 3D without terrain sampling; `LateUpdate` clears it once
	/// the focus reaches its goal.
	/// </summary>
	private bool _bCutSceneMove;

	public static CameraController Instance {
		get { return _instance; }
	}

	public Transform Transform {
		get { return _transform; }
	}

	public Transform TargetTransform {
		set {
			_targetTransform = value;
			if (value != null) {
				// Velocity is aimed from the current smoothed focus, so a new target picked
				// mid-move starts a fresh straight path from where the camera is now; outside cut
				// scenes the vertical part is dropped and height follows the terrain instead.
				_velocity = Vector3Helper.GetVelocity(_currentTargetPos, value.position, _speed);
				if (!_bCutSceneMove) {
					_velocity.y = 0f;
				}
				_targetPos = _targetTransform.position;
			}
		}
	}

	public Vector3 TargetPos {
		get { return _targetPos; }
		set {
			_targetPos = value;
			_targetTransform = null;
			_velocity = Vector3Helper.GetVelocity(_currentTargetPos, value, _speed);
			if (!_bCutSceneMove) {
				_velocity.y = 0f;
			}
		}
	}

	public float Speed {
		set { _speed = value; }
	}

	public float Distance {
		get { return _distance; }
	}

	public float TargetDistance {
		get { return _targetDistance; }
		// Clamped to `_distanceRange` (x = min, y = max); with the default 10..20, setting 25
		// stores 20, and `LateUpdate` then zooms toward it.
		set { _targetDistance = Mathf.Clamp(value, _distanceRange[0], _distanceRange[1]); }
	}

	public float YRotation {
		get { return _yRotation; }
	}

	public bool IsTargeting {
		get { return _targetTransform != null; }
	}

	public bool IsTargetChanging {
		get { return _velocity != Vector3.zero; }
	}

	public bool IsDirChanging {
		get { return _yRotVelocity != 0; }
	}

	public bool IsShaking {
		get { return _bShake; }
		set {
			_bShake = value;
			if (!_bShake) {
				_posShaker = Vector3.zero;
				_bShakeTimeControl = false;
			}			else {
				// The first random offset is picked on the very next `LateUpdate`, since
				// `Time.time` will already be past this value.
				_nextShakeChangeTime = Time.time;
			}
		}
	}

	private void Awake()
	{
		_transform = transform;
		_transform.rotation = Quaternion.Euler(40f, _yRotation, 0);
		// Places the camera before `_currentTargetPos` exists, using the serialized `_targetPos`
		// directly.
		_transform.position = _targetPos - _transform.forward * _distance;

		_targetDistance = _distance;

		SetHDR();

		// Assigned last, so `Instance` stays null until this camera has finished setting itself
		// up.
		_instance = this;
	}

	private void LateUpdate()
	{
		// DEBUG {
		if (Input.GetKeyUp(KeyCode.Space))
		{
			SetNextDir();
		}
		// } DEBUG

		bool bChangePosition = false;

		// Updating distance
		if (_distance != _targetDistance)
		{
			if (_distance < _targetDistance)
			{
				// Zoom runs at a fixed 15 units per second and is clamped so it never overshoots;
				// e.g. 10 → 20 takes about two thirds of a second.
				_distance += 15f * Time.deltaTime;
				_distance = _distance > _targetDistance ? _targetDistance : _distance;
			}
			else
			{
				_distance -= 15f * Time.deltaTime;
				_distance = _distance < _targetDistance ? _targetDistance : _distance;
			}

			bChangePosition = true;
		}

		// Updating y rotation
		if (_yRotVelocity != 0)
		{
			// Yaw steps by the signed rate and is clamped at `_targetYRot`; reaching it zeroes
			// `_yRotVelocity`, which is what `IsDirChanging` and `ChangeCameraDir` test.
			_yRotation += _yRotVelocity * Time.deltaTime;
			if (_yRotVelocity > 0)
			{
				if (_yRotation > _targetYRot)
				{
					_yRotation = _targetYRot;
					_yRotVelocity = 0;
				}
			}
			else
			{
				if (_yRotation < _targetYRot)
				{
					_yRotation = _targetYRot;
					_yRotVelocity = 0;
				}
			}
			_transform.rotation = Quaternion.Euler(40f, _yRotation, 0);

			bChangePosition = true;
		}

		// Updating target
		Vector3 newPos = _targetTransform == null ? _targetPos : _targetTransform.position;
		if (_currentTargetPos != newPos)
		{
			if (_velocity == Vector3.zero)
			{
				_currentTargetPos = newPos;
			}
			else
			{
				_currentTargetPos = Vector3Helper.Move(_currentTargetPos, newPos, _velocity);
				if (!_bCutSceneMove)
				{
					// Outside cut scenes the focus rides on the terrain, and the goal takes the
					// same height so the arrival test below compares only the horizontal position.
					_currentTargetPos.y = MapController.Instance.SampleHeight(_currentTargetPos);
					newPos.y = _currentTargetPos.y;
				}
				if (_currentTargetPos == newPos)
				{
					// Arrival ends the move; for a fixed position the terrain height is written
					// back into `_targetPos` so the goal and the focus stay equal and the next
					// frame does not move again.
					_velocity = Vector3.zero;
					if (_targetTransform == null)
					{
						_targetPos.y = _currentTargetPos.y;
					}
					_bCutSceneMove = false;
				}
			}

			bChangePosition = true;
		}

		if (_bShake)
		{
			if (_bShakeTimeControl && Time.time >= _shakeStopTime)
			{
				_posShaker = Vector3.zero;
				_bShakeTimeControl = false;
				_bShake = false;
			}
			else if (Time.time >= _nextShakeChangeTime)
			{
				// A new random offset of up to ±0.03 on each axis about every 0.03 s gives the
				// jitter; between changes the offset is held.
				_posShaker = new Vector3(Random.Range(-0.03f, 0.03f),
					                        Random.Range(-0.03f, 0.03f),
					                        Random.Range(-0.03f, 0.03f));
				_nextShakeChangeTime = Time.time + 0.03f;
				bChangePosition = true;
			}
		}

		if (bChangePosition)
		{
			_transform.position = _currentTargetPos - _transform.forward * _distance + _posShaker;
		}
	}

	public void ChangeCameraDir(DirDefs.CamDir dir, bool bSlow)
	{
		// Requests made while a turn is still running are ignored, so a turn always finishes on
		// one of the `Y_ROT` angles.
		if (_yRotVelocity == 0f)
		{
			_targetYRot = Y_ROT[(int)dir];
			// Takes the shorter way round: from 315 to 45 the gap is 270, so 315 becomes -45 and
			// the camera turns +90 instead of -270; from 45 to 315, 45 becomes 405 and it turns
			// -90. `_yRotation` can therefore leave the 0..360 range.
			if (Mathf.Abs(_targetYRot - _yRotation) > 180f)
			{
				if (_yRotation < _targetYRot)
				{
					_yRotation += 360f;
				}
				else
				{
					_yRotation -= 360f;
				}
			}

			if (bSlow)
			{
				// Slow mode turns at 1% of the rate; at the default 360 that is 3.6°/s, so a 90°
				// turn takes 25 s.
				_yRotVelocity = _targetYRot > _yRotation ? _rotationPerSec * 0.01f : -_rotationPerSec * 0.01f;
			}			else
			{
				_yRotVelocity = _targetYRot > _yRotation ? _rotationPerSec : -_rotationPerSec;
			}
			
			_currentDir = dir;
		}
	}

	public void ChangeCameraDir(DirDefs.CamDir dir)
	{
		ChangeCameraDir(dir, false);
	}

	public void ChangeCameraDirImmediatley(DirDefs.CamDir dir)
	{
		_targetYRot = _yRotation = Y_ROT[(int)dir];
		_currentDir = dir;
		_yRotVelocity = 0f;

		_transform.rotation = Quaternion.Euler(40f, _yRotation, 0);
		_transform.position = _currentTargetPos - _transform.forward * _distance + _posShaker;
	}

	/* <summary> -> </summary> */
	public void SetNextDir()
	{
		int dir = (int)_currentDir + 1;
		// Cycles 0→1→2→3→0; since `ChangeCameraDir` ignores calls during a turn, pressing
		// repeatedly does not queue steps.
		dir = dir >= (int)DirDefs.CamDir.kLength ? 0 : dir;
		ChangeCameraDir((DirDefs.CamDir)dir);
	}

	/* <summary> <- </summary> */
	public void SetPrevDir()
	{
		int dir = (int)_currentDir - 1;
		dir = dir < 0 ? (int)DirDefs.CamDir.kLength - 1 : dir;
		ChangeCameraDir((DirDefs.CamDir)dir);
	}

	public void SetNextDirIfPossible()
	{
		if (_yRotVelocity == 0f)
		{
			int dir = (int)_currentDir + 1;
			dir = dir >= (int)DirDefs.CamDir.kLength ? 0 : dir;
			ChangeCameraDir((DirDefs.CamDir)dir, true);
		}
	}

	public void SetTargetTransformImmediately(Transform target)
	{
		_targetTransform = target;
		_currentTargetPos = target.position;
		_velocity = Vector3.zero;
		_transform.position = _currentTargetPos - _transform.forward * _distance + _posShaker;
	}

	public void SetTargetPosImmediately(Vector3 target)
	{
		_targetPos = target;
		_targetTransform = null;
		_currentTargetPos = target;
		_velocity = Vector3.zero;
		_transform.position = _currentTargetPos - _transform.forward * _distance + _posShaker;
	}

	public void SetTargetPosInCutScene(Vector3 target)
	{
		target.y = MapController.Instance.SampleHeight(target);
		float distance = Vector3.Distance(_currentTargetPos, target);
		// Short hops slow down: below 12 units the speed is divided by 12 − distance, capped at 4.
		// For example, 9 units gives 10/3 ≈ 3.3, 5 units gives 10/4 = 2.5, and 11 units or more
		// keeps full speed.
		float ratio = distance < 12f ? 12f - distance : 0f;
		ratio = ratio >= 4f ? 4f : ratio;
		float tmp = _speed;
		_speed = ratio > 1f ? _speed / ratio : _speed;
		// Must be set before `TargetPos` so the setter keeps the vertical velocity; `_speed` is
		// swapped only for the setter's velocity calculation and is then restored for later moves.
		_bCutSceneMove = true;
		TargetPos = target;
		_speed = tmp;
	}

	public void SetTargetTransformInCutScene(Transform target)
	{
		float distance = Vector3.Distance(_currentTargetPos, target.position);
		float ratio = distance < 12f ? 12f - distance : 0f;
		ratio = ratio >= 4f ? 4f : ratio;
		float tmp = _speed;
		_speed = ratio > 1f ? _speed / ratio : _speed;
		_bCutSceneMove = true;
		TargetTransform = target;
		_speed = tmp;
	}

	public void SetDistanceImmediately(float distance)
	{
		_targetDistance = _distance = distance;
		_transform.position = _currentTargetPos - _transform.forward * _distance + _posShaker;
	}

	public void Enable(bool bEnabled)
	{
		Camera cam = GetComponent<Camera>();
		if (cam != null)
		{
			cam.enabled = bEnabled;
		}
	}

	public void SetShakeWhile(float duration)
	{
		_bShakeTimeControl = true;
		// `_bShakeTimeControl` is set first so `LateUpdate` will stop the shake at
		// `_shakeStopTime` instead of running until `IsShaking` is cleared.
		IsShaking = true;
		_shakeStopTime = Time.time + duration;
	}

	public void SetHDR()
	{
		if (_hdr != null)
		{
			// Any nonzero setting turns the effect on, but only settings 1 and 2 load preset bloom
			// values; other nonzero values keep whatever parameters the component already has.
			_hdr.enabled = GameSettings.HDR != 0;
		}
		if (_hdr != null && GameSettings.HDR == 1)
		{
			_hdr.bloomIntensity = 0.5f;
			_hdr.bloomThreshhold = 0.3f;
			_hdr.bloomBlurIterations = 1;
			_hdr.sepBlurSpread = 0.1f;
		}
		else if (_hdr != null && GameSettings.HDR == 2)
		{
			_hdr.bloomIntensity = 0.5f;
			_hdr.bloomThreshhold = 0.25f;
			_hdr.bloomBlurIterations = 2;
			_hdr.sepBlurSpread = 1f;
		}
	}

	public void SetCinema()
	{
	}
}
