/*
 * Turns a GUITexture into a touch button by polling TouchController's main touch every frame. A
 * touch that begins on the button focuses it and shows the pressed texture, sliding off and back
 * toggles the pressed state, and lifting while still on it calls the selected callback. A
 * used-touch flag on TouchController keeps buttons that check later from reacting to a touch this
 * one has claimed.
 */
using UnityEngine;

public class GUITextureButtonController : MonoBehaviour {
	[SerializeField] protected GUITexture _button;
	/// <summary>
	/// Index 0 is the normal texture, 1 the pressed one, and 2, when present, the disabled one.
	/// </summary>
	[SerializeField] protected Texture[] _buttonTextures;

	protected bool _bDisabled = false;
	protected bool _bFocused = false;
	protected bool _bTouched = false;

	protected OnSelectedDelegate OnSelected = null;

	/// <summary>
	/// When set, the touch must fall inside this camera's viewport, and the button rect is shifted
	/// by the viewport origin so both are in screen coordinates.
	/// </summary>
	protected Camera _camera = null;

	protected bool _bLocker = false;

	protected void Update () {
		if (_bDisabled || TouchController.Instance.IsTouchUsed) {
			return;
		}

		// A locker button reads the forced main touch instead of the regular one.
		TouchInfo touch = (_bLocker)? TouchController.Instance.ForcedMainTouch : TouchController.Instance.MainTouch;
		Vector3 position = touch.currentPos;

		if (touch.kind == TouchInfo.TouchKind.kBegan) {
			if (_camera == null) {
				if (_button.GetScreenRect().Contains(position)) {
					_bFocused = _bTouched = true;
					_button.texture = _buttonTextures[1];
					OnTouched();
				}
			} else {
				if (_camera.pixelRect.Contains(position)) {
					Rect rect = _button.GetScreenRect(_camera);
					rect.x += _camera.pixelRect.x;
					rect.y += _camera.pixelRect.y;

					if (rect.Contains(position)) {
						_bFocused = _bTouched = true;
						_button.texture = _buttonTextures[1];
						OnTouched();
					}
				} 
			}
		} else if (touch.kind == TouchInfo.TouchKind.kMoved) {
			if (_bTouched) {
				if (_camera == null) {
					if (!_button.GetScreenRect().Contains(position)) {
						// Leaving the button only clears the touched state; it stays focused, so
						// moving back in presses it again.
						_bTouched = false;
						_button.texture = _buttonTextures[0];
						OnTouchFinished();
					}
				} else {
					if (_camera.pixelRect.Contains(position)) {
						Rect rect = _button.GetScreenRect(_camera);
						rect.x += _camera.pixelRect.x;
						rect.y += _camera.pixelRect.y;

						if (!rect.Contains(position)) {
							_bTouched = false;
							_button.texture = _buttonTextures[0];
							OnTouchFinished();
						}
					} 
				}
			} else if (_bFocused) {
				if (_camera == null) {
					if (_button.GetScreenRect().Contains(position)) {
						_bTouched = true;
						_button.texture = _buttonTextures[1];
						OnTouched();
					}
				} else {
					if (_camera.pixelRect.Contains(position)) {
						Rect rect = _button.GetScreenRect(_camera);
						rect.x += _camera.pixelRect.x;
						rect.y += _camera.pixelRect.y;

						if (rect.Contains(position)) {
							_bTouched = true;
							_button.texture = _buttonTextures[1];
							OnTouched();
						}
					} 
				}
			}
		} else if (touch.kind == TouchInfo.TouchKind.kEnded) {
			_bFocused = false;

			// A release fires the callback only if the finger is still on the button and a
			// callback is set.
			if (_bTouched) {
				_bTouched = false;
				_button.texture = _buttonTextures[0];
				if (OnSelected != null) {
					TouchController.Instance.IsTouchUsed = true;

					OnSelected(this);
					OnTouchFinished();
				}
			}
		}

		if (_bFocused || _bTouched) {
			TouchController.Instance.IsTouchUsed = true;
		}
	}

	protected virtual void OnTouched() {
		
	}

	protected virtual void OnTouchFinished() {
		
	}

	public virtual void Clear() {
		_bFocused = _bTouched = false;

		_button.texture = _buttonTextures[0];
	}

	/// <summary>
	/// Changes only the flag and leaves the current texture, unlike IsDisabled.
	/// </summary>
	public void DisableOnly(bool bDisabled) {
		_bDisabled = bDisabled;
	}

	public bool IsDisabled {
		get { return _bDisabled; }

		set {
			_bDisabled = value;

			if (_buttonTextures.Length >= 3) {
				_button.texture = (value)? _buttonTextures[2] : _buttonTextures[0];
			}
		}
	}

	public bool IsHidden {
		get { return !_button.enabled; }

		set { _button.enabled = !value; }
	}

	public bool IsOnlyDisabled {
		set {
			_bDisabled = value;
		}
	}

	public OnSelectedDelegate OnSelectedCallback {
		set { OnSelected = value; }
	}

	public Camera Camera {
		set { _camera = value; }
	}

	public bool IsLocker {
		set { _bLocker = value; }
	}
}
