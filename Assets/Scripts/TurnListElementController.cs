using UnityEngine;

/// <summary>
/// One portrait in the sliding turn-order row. It moves toward its target at _valocity pixels per
/// second on each axis. y = 0 is the visible slot, and y = face height is hidden below it.
/// </summary>
public class TurnListElementController : MonoBehaviour
{
	public delegate void OnDisappearedDelegate(object sender);

	// Serialized for Inspector
	[SerializeField]
	private GUITexture	_face;						// Icon
	[SerializeField]
	private int			_gap;
	[SerializeField]
	private float		_valocity;

	private Vector2		_current;					// Current position
	private Vector2		_target;					// Target position
	private OnDisappearedDelegate	OnDisappeared;	// Callback BattleLogWindow

	private UnitInfo	_identifier;

//================================================================================
//  Initializer and Destructor
//--------------------------------------------------------------------------------
	// Imitialize a instance
	public void Initialize()
	{
		// Starts at y = face height, which is below view, and inactive until Move shows it.
		this.SetImmediately(0, (int)_face.pixelInset.height);
		gameObject.SetActive(false);
	}

	// Set Callback
	// BattleLogWindow
	public OnDisappearedDelegate OnDisappearedCallback
	{
		set{OnDisappeared = value;}
	}

	// Set direct
	public void SetImmediately(int x, int y)
	{
		_target = _current = new Vector2(x, y);
		SetPosToCurrent();
	}

//================================================================================
//  Accessor
//--------------------------------------------------------------------------------
	public UnitInfo Identifier
	{
		get{return _identifier;}
		set
		{
			_identifier = value;
			if(value != null)
				_face.texture = value.DefChar.SmallFace;
		}
	}

//================================================================================
//  Move
//--------------------------------------------------------------------------------
	// Update
	void Update()
	{
		bool bUpdate = false;
		// X and Y
		for(int i = 0; i < 2; i++)
		{
			// If target is different to current
			if(_current[i] != _target[i])
			{
				// In case current is larger
				if(_current[i] < _target[i])
				{
					_current[i] += _valocity * Time.deltaTime;
					// Clamp so a large frame time cannot overshoot the target and bounce around
					// it.
					_current[i] = _current[i] > _target[i] ? _target[i] : _current[i];
				}
				// In case target is larger
				else if(_current[i] > _target[i])
				{
					_current[i] -= _valocity * Time.deltaTime;
					_current[i] = _current[i] < _target[i] ? _target[i] : _current[i];
				}
				
				// Enable update flag
				bUpdate = true;
			}
		}
		
		// If update
		if(bUpdate)
		{
			// Set position
			SetPosToCurrent();
			// If current equal target
			if(_current.y == _target.y)
			{
				// If outside render
				if(_current.y >= _face.pixelInset.height)
				{
					// Callback to BattleLogWindow
					if(OnDisappeared != null)
						OnDisappeared(this);
					// Hide
					gameObject.SetActive(false);
				}
			}
		}
	}

	private void SetPosToCurrent()
	{
		Rect rect = _face.pixelInset;
		// X position
		float x = _current.x - rect.width * 0.5f;
		// Y position
		float y = _current.y - rect.height;
		// Set position
		_face.pixelInset = new Rect((int)x, (int)y, rect.width, rect.height);
	}

	// Move element
	public void Move(int index, int max)
	{
		// Target x position
		int x = -_gap * max / 2 + index * _gap + _gap / 2;
		
		// Hide
		if(!gameObject.activeSelf)
		{
			// Error handle
			if(index == -1)
				return;

			// Set position immediately
			SetImmediately(x, (int)_face.pixelInset.height);
			
			// Target position is inside from under
			_target.y = 0;
			
			// Show
			gameObject.SetActive(true);
		}
		// Show
		else
		{
			// If index is -1
			if(index == -1)
			{
				// Target position is outside to under
				_target.y = _face.pixelInset.height;
			}
			// Index is specified
			else
			{
				// Target position is inside
				_target.x = x;
			}
		}
	}
}
