/*
 * Draws a bar whose width follows a value between 0 and Max by cropping the texture's original
 * pixel inset. Target is where the bar is heading; Update moves Current toward it at 200 units per
 * second without overshooting. The SetImmediately calls and SetMaxImmediately jump straight there
 * instead.
 */
using UnityEngine;

public class GUITextureGaugeController : MonoBehaviour {
	[SerializeField]
	GUITexture _bar;

	Rect _rcOrigin;
	int _max;
	int _target;
	float _current;

	public int Max { get { return _max; } }
	public int Target { get { return _target; } }
	public float Current { get { return _current; } }

	void Awake()
	{
		if(_bar == null)
			_bar = guiTexture;
		_rcOrigin = _bar.pixelInset;
	}

	void Update()
	{
		if(_current != _target) {
			if(_current > _target) {
				_current = _current - (200.0f * Time.deltaTime);
				if(_current < _target)
					_current = _target;
			}
			else if(_current < _target) {
				_current = _current + (200.0f * Time.deltaTime);
				if(_current > _target)
					_current = _target;
			}
			SetBarPixelInsert();
		}
	}

	void SetBarPixelInsert()
	{
		// Width is the current fraction of the original width, truncated: 30 of 120 on a 200-pixel
		// bar gives 50. A zero max gives an empty bar instead of dividing by zero.
		float width = _max == 0 ? 0 : (int)((_current / _max) * _rcOrigin.width);
		_bar.pixelInset = new Rect(_rcOrigin.x, _rcOrigin.y, width, _rcOrigin.height);
	}

	public void SetMax(int max)
	{
		// Target jumps to the new max but Current stays, so the bar animates to full.
		_max = _target = max;
		SetBarPixelInsert();
	}

	public void SetMaxImmediately(int max)
	{
		_max = _target = max;
		_current = max;
		SetBarPixelInsert();
	}

	/// <summary>
	/// The target is clamped to 0..Max, so repeated changes cannot push it past either end.
	/// </summary>
	public void AddTarget(int inc)
	{
		_target += inc;
		_target = Mathf.Clamp(_target, 0, _max);
	}

	public void ChangeTarget(int target)
	{
		_target = Mathf.Clamp(target, 0, _max);
	}

	public void SetImmediately(int value)
	{
		value = Mathf.Clamp(value, 0, _max);
		_current = value;
		_target = value;
		SetBarPixelInsert();
	}

	public void SetImmediately(int value, int max)
	{
		// max must be set before clamping, otherwise value is clamped against the old max.
		_max = max;
		SetImmediately(value);
	}

	public void ChangePos(int x, int y)
	{
		_rcOrigin.x = x;
		_rcOrigin.y = y;
		SetBarPixelInsert();
	}
}
