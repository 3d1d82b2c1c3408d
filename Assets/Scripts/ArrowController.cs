/*
 * Shows a blinking arrow texture at a given pixel spot and hides it again. Show places the arrow,
 * scaling its coordinates down for the smaller screen resolutions, then activates the object and
 * starts a 0.2-second blink cycle. Update keeps toggling the texture while the object is active,
 * and Awake hides the arrow at start.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// ArrowController
////////////////////////////////////////////////////////////////////////////////
public class ArrowController: MonoBehaviour {
	[SerializeField] private GUITexture _arrow = null;
	
	private float _nextBlinkTime = 0;
	
	// Properties ..............................................................
	public bool IsPresent {
		get { return gameObject.activeSelf; }
	}

	// Methods .................................................................
	void Update() {
		// Update runs only while the object is active, so blinking stops as soon as Hide
		// deactivates it.
		if (Time.time < _nextBlinkTime) return;

		_arrow.enabled = !_arrow.enabled;
		_nextBlinkTime = Time.time + 0.2f;
	}

	protected void Awake() {
		Hide();
	}
	
	public void Show( int x, int y ) {
		if ( ControlTower.Instance.ScrResolution == ControlTower.ScrRes.k640p ) {
			// Coordinates are given for the full resolution. For example, x = 100 becomes 60 at
			// k640p and 45 at k480p, truncated by the int cast.
			x = (int)(x * 0.6f);
			y = (int)(y * 0.6f);
		} else if ( ControlTower.Instance.ScrResolution ==
												ControlTower.ScrRes.k480p ) {
			x = (int)(x * 0.45f);
			y = (int)(y * 0.45f);
		}
		
		gameObject.SetActive( true );
		
		Rect tmpRect		= _arrow.pixelInset;
		tmpRect.x			= x;
		tmpRect.y			= y;
		_arrow.pixelInset	= tmpRect;
		
		// Forcing the texture on restarts the cycle in its visible state, even if an earlier Show
		// left it blinked off.
		_arrow.enabled = true;
		
		_nextBlinkTime = Time.time + 0.2f;
	}
	
	public void Show() {
		gameObject.SetActive( true );
		
		_arrow.enabled = true;
		
		_nextBlinkTime = Time.time + 0.2f;
	}
	
	public void Hide() {
		gameObject.SetActive( false );		
	}
	
	public void ChangeLayer( int layer ) {
		gameObject.layer = layer;
	}
}
