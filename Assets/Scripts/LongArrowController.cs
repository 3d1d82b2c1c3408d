/*
 * A blinking-arrow variant reached through a static Instance. Awake records this instance before
 * the base Awake hides it.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// LongArrowController
////////////////////////////////////////////////////////////////////////////////
public class LongArrowController: ArrowController {
	private static LongArrowController _instance = null;
	
	// Properties ..............................................................
	public static new LongArrowController Instance {
		get { return _instance; }
	}
	
	// Methods .................................................................
	new protected void Awake() {
		// Instance is set before base.Awake, so it is available even though the object then
		// deactivates.
		_instance = this;
		
		base.Awake();		
	}
}
