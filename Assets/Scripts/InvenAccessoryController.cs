/*
 * One accessory row in the inventory list, showing an item's icon, name, ability text and a status
 * texture, and raising a selection callback when tapped. Set fills the row from an item and its
 * owner. Equip changes only the ownership display, and IsSelected switches the status texture.
 * Update turns a touch that begins on the status texture and ends without moving into one
 * OnSelected call, using the camera that InventoryController assigns.
 */
using UnityEngine;
using System;

public class InvenAccessoryController: MonoBehaviour {
	[SerializeField] private GUITexture _icon = null;
	[SerializeField] private GUITexture _status = null;
	[SerializeField] private GUITexture _equipped = null;
	[SerializeField] private GUIText _name = null;
	[SerializeField] private GUIText _ability = null;
	/// <summary>
	/// Indices used by the code: 0 for selected, 1 for owned by the viewing player, 2 for owned by
	/// another player, and 3 for no owner or an empty slot.
	/// </summary>
	[SerializeField] private Texture[] _statusTextures = null;
	
	private Transform _transform = null;
	private DefItem _item = null;
	private Player _owner = null;
	private Camera _camera = null;
	private bool _bTouched = false;
	private OnSelectedDelegate OnSelected = null;
	
	// Properties ..............................................................
	public Transform Transform {
		get { return _transform; }
	}
	
	public Camera Camera {
		set { _camera = value; }
	}

	public DefItem Item {
		get { return _item; }
	}

	/// <summary>
	/// Deselecting picks texture 2 for any owner and texture 3 when there is none. It does not
	/// restore texture 1.
	/// </summary>
	public bool IsSelected {
		set {
			if ( value ) {
				_status.texture = _statusTextures[0];
			} else {
				if ( _owner != null ) {
					_status.texture = _statusTextures[2];
				} else {
					_status.texture = _statusTextures[3];
				}
			}
		}
	}

	public Player Owner {
		get { return _owner; }
	}

	public OnSelectedDelegate OnSelectedCallback {
		set { OnSelected = value; }
	}	
	
	
	// Methods .................................................................
	void Awake() {
		_transform = transform;
	}

	void Start() {
		_name.font		= ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		_ability.font	= ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
	}
	
	void Update() {
		if ( Application.loadedLevelName == "TutorialDeploy" ) {
			// In the tutorial scene, taps are ignored while the advice box is open.
			if ( AdviceBoxController.Instance.IsPresent ) return;
		}
		
		if ( _item != null ) {
			TouchInfo touch	= TouchController.Instance.MainTouch;
			Vector3 screenPos	= touch.currentPos;
			if ( touch.kind != TouchInfo.TouchKind.kNone ) {
				if ( _camera.pixelRect.Contains( screenPos ) ) {
					// The rect is shifted by the viewport origin so it can be compared with touch
					// positions given in screen pixels.
					Rect rect = _status.GetScreenRect( _camera );
					
					rect.x += _camera.pixelRect.x;
					rect.y += _camera.pixelRect.y;
					
					// A tap counts only if it begins inside the status texture and ends while the
					// touch is still inside the camera viewport.
					if ( touch.kind == TouchInfo.TouchKind.kBegan ) {
						if ( rect.Contains( screenPos ) ) {
							_bTouched = true;
						}
					} else if ( touch.kind == TouchInfo.TouchKind.kEnded ) {
						if ( _bTouched ) {
							_bTouched = false;
							if ( OnSelected != null ) OnSelected( this );
						}
					}
				}
			}
			
			// Any movement cancels a pending tap, so a drag used for scrolling does not also
			// select the row.
			if ( _bTouched && touch.kind == TouchInfo.TouchKind.kMoved ) {
				_bTouched = false;
			}
		}
	}

	public void Set( DefItem item, Player me, Player owner ) {
		_item = item;
		
		if ( item == null ) {
			// An empty slot is still activated, showing only the status background.
			_status.texture		= _statusTextures[3];
			
			_icon.enabled		= false;
			_equipped.enabled	= false;
			_name.enabled		= false;
			_ability.enabled	= false;
		} else {
			_icon.texture		= item.Resource as Texture;
			
			_owner = owner;
			_equipped.enabled = false;
			// For example, when me == owner the row gets texture 1 plus the equipped mark. Another
			// player's item gets texture 2 with no mark.
			if ( owner != null ) {
				if ( me == owner ) {
					_status.texture = _statusTextures[1];
					_equipped.enabled = true;
				} else {
					_status.texture = _statusTextures[2];
				}
			} else {
				_status.texture = _statusTextures[3];
			}
			
			if ( owner != null && owner.DefChar != null ) {
				// Owned items add the owner's character name in parentheses after the item name.
				_name.text = item.Name + "(" + owner.DefChar.Name + ")";
			} else {
				_name.text = item.Name;
			}
			_ability.text		= item.GetAbilityString();
			
			_icon.enabled		= true;
			_name.enabled		= true;
			_ability.enabled	= true;
		}
		
		gameObject.SetActive( true );
	}
	
	public void Hide() {
		gameObject.SetActive( false );
		
		// Clearing _item also stops Update from reading touches for this row.
		_item		= null;
		_owner		= null;
		
		_icon.texture	= null;
	}
	
	/// <summary>
	/// Equip expects _item to be set, since it reads _item.Name.
	/// </summary>
	public void Equip( Player owner ) {
		_owner = owner;
		_status.texture		= owner != null ? _statusTextures[1]
											: _statusTextures[3];
		
		if ( owner != null && owner.DefChar != null ) {
			_name.text = _item.Name + "(" + owner.DefChar.Name + ")";
		} else {
			_name.text = _item.Name;
		}
		_equipped.enabled	= owner == null ? false : true;
	}
}
