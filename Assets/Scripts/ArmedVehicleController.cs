/*
 * Extends VehicleController with a unit slot registry and, in the Game and TutorialGame scenes, a
 * UnitInfo overlay. The overlay is instantiated from a sundries prefab, tied to this vehicle's
 * transform and lifted by _height. Setup runs only when an _aniController is present, and any
 * missing piece quits the app. OnDestroy immediately destroys the overlay and the _shadow object
 * so that they do not outlive the vehicle.
 */
using UnityEngine;

public class ArmedVehicleController : VehicleController
{
	protected UnitSlotRegistry _unitSlotRegistry;
	protected UnitInfoController _unitInfoController;
	[SerializeField] protected float _height = 1.6f;

	public UnitSlotRegistry UnitSlotRegistry { get { return _unitSlotRegistry; } }
	public UnitInfoController UnitInfoController { get { return _unitInfoController; } }
	
	protected void Awake()
	{
		base.Awake();
		if (_aniController != null)
		{
			_unitSlotRegistry = GetComponent<UnitSlotRegistry>();
			if (_unitSlotRegistry == null)
			{
				AppHelper.Quit("Failed: _unitSlotRegistry = GetComponent<UnitSlotRegistry>()");
				return;
			}
   
			// Other scenes get no overlay, so UnitInfoController stays null there.
			if (Application.loadedLevelName == "Game" || Application.loadedLevelName == "TutorialGame")
			{
				GameObject go = Instantiate(AppHelper.GetSundries("UnitInfo")) as GameObject;
				if (go == null)
				{
					AppHelper.Quit("Failed: go = Instantiate(AppHelper.GetSundries(\"UnitInfo\")) as GameObject");
					return;
				}
				go.name = name + " 's UnitInfo";
				_unitInfoController = go.GetComponent<UnitInfoController>();
				if (_unitInfoController == null)
				{
					AppHelper.Quit("Failed: _unitInfoController = go.GetComponent<UnitInfoController>()");
					return;
				}
				_unitInfoController.Lift = _height;
				_unitInfoController.Owner = _transform;
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		if (_unitInfoController != null)
		{
			DestroyImmediate(_unitInfoController.gameObject);
			_unitInfoController = null;
		}
		if (_shadow != null)
		{
			DestroyImmediate(_shadow.gameObject);
			_shadow = null;
		}
	}
}
