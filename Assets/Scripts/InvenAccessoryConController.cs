/*
 * Builds a pool of 22 accessory boxes from a resolution-specific prefab, parents them under this
 * object and keeps them hidden until the inventory fills them. InventoryController reads
 * Accessories and Transform to place the boxes and scrolls the whole list by moving this
 * container. A load or instantiation failure quits through AppHelper.Quit and leaves the remaining
 * slots empty.
 */
using UnityEngine;

public class InvenAccessoryConController: MonoBehaviour {
	private Transform _transform = null;
	private InvenAccessoryController[] _accessories = null;
	
	
	// Properties ...........................................................................
	public Transform Transform {
		get { return _transform; }
	}
	
	public InvenAccessoryController[] Accessories {
		get { return _accessories; }
	}


	// Methods ..............................................................................
	void Awake() {
		///////////////////////////////////////////////////////////////////////
		// 액세서리 박스 배열을 생성한다.
		_accessories = new InvenAccessoryController[22];
		if ( _accessories == null ) {
			AppHelper.Quit( "Failed: _accessories = new AllSkillListElementController["
																	+ 22 + "]" );
			return;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 액세서리 박스 프리팹을 읽어들인다.
		GameObject prefab = Resources.Load( "Prefabs/UI/" +
													ControlTower.Instance.ResolutionName
													+ "/Accessory" ) as GameObject;
		if ( prefab == null ) {
			AppHelper.Quit( "Failed: prefab = Resources.Load(Prefabs/UI/"
										+ ControlTower.Instance.ResolutionName
										+ "/Accessory) as GameObject" );
			return;
		}

		///////////////////////////////////////////////////////////////////////
		// 액세서리 박스들을 준비한다.
		for ( int i=0; i<_accessories.Length; ++i ) {
			GameObject go = Instantiate( prefab ) as GameObject;
			if ( go == null ) {
				AppHelper.Quit( "Failed: go = Instantiate(" + prefab.name
																+ ") as GameObject" );
				return;
			}
			
			// Parenting under this transform lets the list scroll by moving only the container.
			go.transform.parent	= transform ;
			
			_accessories[i] = go.GetComponent<InvenAccessoryController>();
			if ( _accessories[i] == null ) {
				AppHelper.Quit( "Failed: _accessories[" + i +
											"] = go.GetComponent<InvenAccessoryController>()" );
				return;
			}
		}
		
		// _transform is set only after every box succeeds, so an early failure leaves the
		// Transform property null.
		_transform = transform;
		
		// Each box starts inactive, with no item or owner, until InventoryController.Show calls
		// Set on it.
		HideAll();
	}
	
	public void HideAll() {
		foreach ( InvenAccessoryController accessory in _accessories ) {
			accessory.Hide();
		}
	}
}
