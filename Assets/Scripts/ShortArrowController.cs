/*
 * A blinking-arrow variant reached through its own static Instance, separate from the long
 * arrow's. Awake records this instance before hiding it.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////
// ShortArrowController
////////////////////////////////////////////////////////////////////////////////
public class ShortArrowController: ArrowController {
	private static ShortArrowController _instance = null;
	
	// Properties ..............................................................
	public static new ShortArrowController Instance {
		get { return _instance; }
	}
	
	// Methods .................................................................
	new protected void Awake() {
		// Instance is set before base.Awake, so tutorial code can call Show on the hidden arrow.
		_instance = this;
		
		base.Awake();		
	}
}
