using UnityEngine;

public class VehicleController : MonoBehaviour
{
	protected Transform _transform = null;
	protected AniController _aniController = null;
	
	private float _yRotation = DirDefs.CharDirRotations[0];
	protected Vector3 _targetPos;
	protected Vector3 _velocity;
	
	protected ShadowController _shadow;
	
	private float _targetYRot;
	private float _yRotVelocity;
	
	private DirDefs.CharDir _currentDir;
	
	//=========================================================
		
	public Transform Transform {
		get { return _transform; }
	}
	
	public AniController AniController {
		get { return _aniController; }
	}
	
	public bool IsMoving {
		get { return _velocity != Vector3.zero; }
	}
	
	public bool IsRotating {
		get { return _yRotVelocity != 0f; }
	}
	
	public DirDefs.CharDir CurrentDir {
		get { return _currentDir; }
	}
	
	public ShadowController Shadow {
		get { return _shadow; }
	}
	
	//=========================================================
	
	protected void Awake()
	{
		_transform = transform;
		
		_aniController = GetComponent(typeof(AniController)) as AniController;
		if(_aniController == null)
		{
			AppHelper.Quit("Failed: _aniController = GetComponent<AniController>()");
			return;
		}
		
		string levelName=Application.loadedLevelName;
		if(levelName!="Deploy" && levelName!="TutorialDeploy")
		{
#if true
			GameObject go = Instantiate(AppHelper.GetSundries("Shadow")) as GameObject;
			if(go != null)
			{
				_shadow = go.GetComponent(typeof(ShadowController)) as ShadowController;
				if(_shadow == null)
					Debug.Log("Failed: _shadow = go.GetComponent<ShadowController>()");
			}
			else
				Debug.Log("Failed: go = Instantiate(AppHelper.GetSundries(\"Shadow\")) as GameObject)");
#endif	
		}
	}
	
	//=========================================================
	
	protected void Update()
	{
		if(_yRotVelocity != 0f)
		{
			_yRotation += _yRotVelocity * Time.deltaTime;
			
			if(_yRotVelocity > 0f)
			{
				if(_yRotation > _targetYRot)
				{
					_yRotation = _targetYRot;
					_yRotVelocity = 0f;
				}
			}
			else
			{
				if(_yRotation < _targetYRot)
				{
					_yRotation = _targetYRot;
					_yRotVelocity = 0f;
				}
			}
	
			_transform.rotation = Quaternion.Euler(0, _yRotation , 0);
		}
		
		if(_velocity != Vector3.zero)
		{
			Move();
		}
	}
	
	// move continuosly
	private void Move()
	{
		Vector3 currentPos = _transform.position;
		currentPos.y = 0f;
		currentPos = Vector3Helper.Move(currentPos, _targetPos, _velocity);
		if(currentPos == _targetPos)
			_velocity = Vector3.zero;
		
		currentPos.y = MapController.Instance.SampleHeight(currentPos);
		_transform.position = currentPos;
		RecalculateShadow();
	}
	
	private void SetYRotVelocity()
	{
		if(Mathf.Abs(_targetYRot - _yRotation) > 180f)
		{
			if(_yRotation < _targetYRot)
			{
				_yRotation += 360f;
			}
			else
			{
				_yRotation -= 360f;
			}
		}
		
		_yRotVelocity = (_targetYRot > _yRotation) ? 720f : (-720f);
	}
	
	private void RecalculateShadow()
	{
		if(_shadow != null)
		{
			_shadow.RecalculatePosition(_transform);
		}
	}
	
	//======================================================
	
	// 키입력(navigationHelper)에 의해 움직일 때 호출되는 함수.
	public virtual void Move(Vector3 movement)
	{
		Vector3 currentPos = _transform.position + movement;
		currentPos.y = MapController.Instance.SampleHeight(currentPos);
		_transform.position = currentPos;
		RecalculateShadow();
	}
	
	// 터치입력에 의해 움직일 때 호출되는 함수.
	public virtual void Move(int x, int y)
	{
		Vector3 pos = new Vector3(x + 0.5f, 0f, y + 0.5f);
		pos.y = MapController.Instance.SampleHeight(pos);
		_transform.position = pos;
		RecalculateShadow();
	}
	
	//=========================================================
	
	public void SetTargetPos(Vector3 targetPos, bool bRun, float speed)
	{
		_targetPos = targetPos;
		_targetPos.y = 0f;
		
		if(speed == 0f)
			speed = (bRun == true) ? 7f : 3f;

		_velocity = Vector3Helper.GetVelocity(new Vector3(_transform.position.x, 0f, _transform.position.z), _targetPos, speed);
	}
	
	public void ChangeDir(DirDefs.CharDir dir)
	{
		_targetYRot = DirDefs.CharDirRotations[(int)dir];
		SetYRotVelocity();
		
		_currentDir = dir;
	}
	
	public void ChangeDirImmediately(DirDefs.CharDir dir)
	{
		_targetYRot = _yRotation = DirDefs.CharDirRotations[(int)dir];
		_currentDir = dir;
		
		_transform.rotation = Quaternion.Euler(0, _yRotation, 0);
	}
	
	public void ChangeDir(Vector3 lookPos)
	{
		if(Vector3.zero == (lookPos - _transform.position))
			return;
		
		_targetYRot = Quaternion.LookRotation(lookPos - _transform.position).eulerAngles.y;
		SetYRotVelocity();
	}
	
	public void ChangeDirImmediately(Vector3 lookPos)
	{
		if(Vector3.zero == (lookPos - _transform.position))
			return;
		
		_targetYRot = _yRotation = Quaternion.LookRotation(lookPos - _transform.position).eulerAngles.y;
		_transform.rotation = Quaternion.Euler(0, _yRotation, 0);
	}
	
	public void SetImmediately(int x, int y, DirDefs.CharDir dir)
	{
		_velocity = Vector3.zero;
		Move(x,y);
		ChangeDirImmediately(dir);
	}
}
