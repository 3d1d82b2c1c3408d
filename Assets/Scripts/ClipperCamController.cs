/*
 * Confines a camera to a fixed-size pixel rectangle whose corner follows a normalized pivot plus
 * the position of an optional sliding panel. When a slider is assigned, the viewport is recomputed
 * each time the panel moves. Otherwise it is computed once on wake. An optional callback fires
 * after every recomputation.
 */
using UnityEngine;

public class ClipperCamController : MonoBehaviour
{
	[SerializeField]
	private Rect _clippingRect;
	[SerializeField]
	private Vector3 _pivot;
	[SerializeField]
	private SlidingController _slider;

	private Camera _camera;
	private OnWhateverDelegate OnCalcViewport;

	public Camera Camera {
		get { return _camera; }
	}

	public float Width {
		get { return _clippingRect.width; }
	}

	public float Height {
		get { return _clippingRect.height; }
	}

	public OnWhateverDelegate OnCalcViewportCallback {
		set { OnCalcViewport = value; }
	}
	
	private void Awake()
	{
		_camera = camera;
		if (_camera == null) { AppHelper.Quit("There is no Camera component on " + name + "."); return; }
		if (_slider != null)
		{
			// Registered instead of an immediate calculation; the rectangle is first placed when
			// the slider next moves.
			_slider.OnMovingCallback = CalcViewport;
		}
		else
		{
			CalcViewport();
		}
	}

	public void CalcViewport()
	{
		Vector3 sliderPos = _slider == null ? Vector3.zero : _slider.Transform.position;
		Vector2 pivot = new Vector2(_pivot.x + sliderPos.x, _pivot.y + sliderPos.y);
		// The slider's x and y are added to the pivot before scaling by screen size, then the
		// pixel offset is added; e.g. pivot x 0.5, slider x 0, screen 1280, offset -100 gives a
		// left edge at 540.
		_camera.pixelRect = new Rect(pivot.x * Screen.width + _clippingRect.x,
		                             pivot.y * Screen.height + _clippingRect.y,
		                             _clippingRect.width, _clippingRect.height);
		if (OnCalcViewport != null) { OnCalcViewport(); }
	}
}
