/*
 * Turns a row of GUITextures into a touch-driven switch: the screen rect of the _disabled texture
 * is split into equal columns, one per button, and only the button at the selected index is shown.
 * Update follows TouchController's main touch. A touch that begins in a column focuses it, moving
 * out of that column and back in toggles whether it counts as pressed, and lifting while pressed
 * selects the column and fires the callback if the selection changed. While it holds a touch, the
 * switch marks that touch as used, so other controls ignore it.
 */
using UnityEngine;

public class GUITextureSwitchController : MonoBehaviour
{
	[SerializeField]
	private GUITexture _disabled;
	[SerializeField]
	private GUITexture[] _buttons;

	private Rect[] _rects;

	private int _selectedIndex;

	private bool _bTouched;
	private int _touchedIndex = -1;
	private bool _bFocused;

	private OnSelectedDelegate OnSelected;
	
	public bool IsDisabled
	{
		get { return _disabled.enabled; }
		set { _disabled.enabled = value; }
	}
	
	public int SelectedIndex
	{
		get { return _selectedIndex; }
		// Selecting from code only changes which button is shown; the callback is not fired.
		set { Select(value); }
	}
	
	public OnSelectedDelegate OnSelectedCallback { set { OnSelected = value; } }

	void Awake()
	{
		_rects = new Rect[_buttons.Length];
		if (_rects == null)
		{
			AppHelper.Quit("Failed: _rects = new Rect[" + _buttons.Length + "]");
			return;
		}

		_selectedIndex = -1;		
		_disabled.enabled = false;
		foreach (GUITexture button in _buttons)
		{
			button.enabled = false;
		}
	}
	
	void Start()
	{
		Rect rt = _disabled.GetScreenRect();
		// For example, a 300-pixel-wide rect with three buttons gives 100-pixel columns starting
		// at x, x+100 and x+200.
		float w = rt.width / _buttons.Length;
		for (int i = 0; i < _rects.Length; i++)
		{
			_rects[i] = new Rect(rt.x + i * w, rt.y, w, rt.height);
		}
	}

	void Update()
	{
		// No input is taken while the disabled overlay is shown or after another control has
		// already claimed this touch.
		if (_disabled.enabled || TouchController.Instance.IsTouchUsed) return;

		TouchInfo mainTouch = TouchController.Instance.MainTouch;
		Vector3 currentPos = mainTouch.currentPos;

		if (mainTouch.kind == TouchInfo.TouchKind.kBegan)
		{
			for (int i = 0; i < _rects.Length; i++)
			{
				if (_rects[i].Contains(currentPos))
				{
					_bFocused = true;
					_bTouched = true;
					_touchedIndex = i;
				}
			}
		}
		else if (mainTouch.kind == TouchInfo.TouchKind.kMoved)
		{
			if (_bTouched)
			{
				if (!_rects[_touchedIndex].Contains(currentPos))
				{
					_bTouched = false;
				}
			}
			else if (_bFocused)
			{
				if (_rects[_touchedIndex].Contains(currentPos))
				{
					_bTouched = true;
				}
			}
		}
		else if (mainTouch.kind == TouchInfo.TouchKind.kEnded)
		{
			_bFocused = false;
			if (_bTouched)
			{
				_bTouched = false;
				// Lifting on the column that is already selected fires no callback, but the touch
				// is still claimed.
				if (_selectedIndex != _touchedIndex)
				{
					Select(_touchedIndex);
					if (OnSelected != null) OnSelected(this);
				}
				_touchedIndex = -1;
				TouchController.Instance.IsTouchUsed = true;
			}
		}

		if (_bFocused || _bTouched)
		{
			TouchController.Instance.IsTouchUsed = true;
		}
	}

	private void Select(int index)
	{
		_selectedIndex = index;
		for (int i = 0; i < _buttons.Length; i++)
		{
			_buttons[i].enabled = (_selectedIndex == i);
		}
	}
}
