/*
 * Handles touch for one tab. While unfocused and enabled, it tracks a press on the unfocused
 * texture and calls the callback with itself when the press ends inside it. Moving off the texture
 * cancels the press but keeps focus, so sliding back in re-arms it. SetFocus swaps the two
 * textures, and a focused tab ignores touches.
 */
using UnityEngine;

public class TabControlElement : MonoBehaviour
{
	[SerializeField]
	private GUITexture[] _textures;

	private bool _bFocused;
	private bool _bTouched;
	private OnSelectedDelegate OnSelected;

	private bool _bDisabled;

	public bool IsDisabled
	{
		get { return _bDisabled; }
		set { _bDisabled = value; }
	}
	
	public OnSelectedDelegate OnSelectedCallback
	{
		set { OnSelected = value; }
	}

	void Update()
	{
		// _textures[0] is enabled only while the tab is focused, so a focused tab returns here, as
		// it does when the touch is already claimed.
		if (_textures[0].enabled || TouchController.Instance.IsTouchUsed || _bDisabled)
		{
			return;
		}

		TouchInfo touch = TouchController.Instance.MainTouch;
		Vector3 pos = touch.currentPos;

		if (touch.kind == TouchInfo.TouchKind.kBegan)
		{
			if (_textures[1].GetScreenRect().Contains(pos))
			{
				_bFocused = true;
				_bTouched = true;
			}
		}
		else if (touch.kind == TouchInfo.TouchKind.kMoved)
		{
			if (_bTouched)
			{
				if (!_textures[1].GetScreenRect().Contains(pos))
				{
					_bTouched = false;
				}
			}
			else if (_bFocused)
			{
				if (_textures[1].GetScreenRect().Contains(pos))
				{
					_bTouched = true;
				}
			}
		}
		else if (touch.kind == TouchInfo.TouchKind.kEnded)
		{
			_bFocused = false;

			if (_bTouched)
			{
				_bTouched = false;

				if (OnSelected != null)
				{
					TouchController.Instance.IsTouchUsed = true;
					OnSelected(this);
				}
			}
		}

		// Claims the shared touch on every frame of a press that began here, so controls checked
		// later do not react to it.
		if (_bFocused || _bTouched)
		{
			TouchController.Instance.IsTouchUsed = true;
		}
	}

	public void SetFocus(bool bFocused)
	{
		// Index 0 is the focused look; index 1 is the unfocused look, which is also the hit area.
		_textures[0].enabled = bFocused;
		_textures[1].enabled = !bFocused;
	}
}
