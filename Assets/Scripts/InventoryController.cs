/*
 * Scrollable accessory list for one player, with a scrollbar and a status panel. Show fills the
 * pooled boxes from the global accessory container, marks the entry the player already wears and
 * works out how far the list can scroll. Update moves the whole container on vertical drags and
 * mirrors its position on the scrollbar. Box taps come back through OnSelected, which keeps
 * _selectedIndex and _equippedIndex in step with the player's accessory, the global owner records
 * and the status panel. AccessoryCon must be assigned before Show or Update run.
 */
using UnityEngine;

public class InventoryController: MonoBehaviour {
	[SerializeField] private GUITexture _scrollBox = null;
	[SerializeField] private float _scrollbarHeight = 0.0f;
	[SerializeField] private ClipperCamController _camera = null;
	[SerializeField] private StatusController _status = null;
	[SerializeField] private AudioClip _buttonSound1 = null;
	[SerializeField] private AudioClip _buttonSound2 = null;
	[SerializeField] private float _accessorySize = 0.0f;
	
	private InvenAccessoryConController _accessoryCon = null;
	/// <summary>
	/// Saved once in Awake so that Show can reset the scrollbar to its starting position.
	/// </summary>
	private Rect _originalScrollBoxPixelInset;
	/// <summary>
	/// _gap is the vertical spacing between boxes, and _scrollLimit is the highest y the container
	/// may reach.
	/// </summary>
	private float _gap = 0.0f;
	private float _scrollLimit = 0.0f;
	private Player _player = null;
	
	/// <summary>
	/// -1 means no box is selected or equipped.
	/// </summary>
	private int _selectedIndex = -1;
	private int _equippedIndex = -1;
	
	
	// Properties ..............................................................
	public Camera Camera {
		get { return _camera.Camera; }
	}

	public InvenAccessoryConController AccessoryCon {
		set { _accessoryCon = value; }
	}


	// Methods .................................................................
	void Awake() {
		_originalScrollBoxPixelInset = _scrollBox.pixelInset;
		
		// The inset is captured before the object is deactivated; Update does not run again until
		// Show enables it.
		Enable( false );
	}

	void Update() {
		if ( Application.loadedLevelName == "TutorialDeploy" ) {
			if ( AdviceBoxController.Instance.IsPresent ) return;
		}
		
		// IsTouchUsed lets only one handler consume a drag per frame. This one marks the drag used
		// once it scrolls.
		if ( !TouchController.Instance.IsTouchUsed ) {
			TouchInfo touch = TouchController.Instance.MainTouch;
			if ( touch.kind == TouchInfo.TouchKind.kMoved ) {
				// The drag becomes a fraction of the screen height, doubled. For example, a
				// 54-pixel drag on a 1080-pixel screen gives 0.1.
				float dy = (touch.currentPos.y - touch.lastPos.y) / Screen.height * 2.0f;
				Vector3 dest = _accessoryCon.Transform.position;
				
				if ( dy != 0 ) {
					// Downward drags stop at y = 0, the starting position. Upward drags stop at
					// _scrollLimit, and with a limit of 0 the list cannot move up at all.
					if ( dy < 0 ) {
						if ( dest.y + dy >= 0 ) {
							dest.y += dy;
						} else {
							dest.y = 0;
						}
					} else {
						if ( _scrollLimit > 0 ) {
							if ( dest.y + dy <= _scrollLimit ) {
								dest.y += dy;
							} else {
								dest.y = _scrollLimit;
							}
						}
					}
					
					_accessoryCon.Transform.position = dest;
					
					Rect tmpRect 			= _scrollBox.pixelInset;
					// The scrollbar offset is proportional: at dest.y = _scrollLimit the bar sits
					// _scrollbarHeight below its original inset. A zero limit skips the division.
					tmpRect.y				= _originalScrollBoxPixelInset.y
										- (_scrollLimit == 0
											? 0
											: dest.y / _scrollLimit
													* _scrollbarHeight );
					_scrollBox.pixelInset 	= tmpRect;
					
					TouchController.Instance.IsTouchUsed = true;
				}
			}
		}
	}
	
	void Enable( bool bEnabled ) {
		gameObject.SetActive( bEnabled );
	}
	
	void AddItem( DefItem item, int index, Player me, Player owner ) {
		// Boxes stack downward from the container origin, with box i at y = -i * _gap.
		_accessoryCon.Accessories[index].Transform.position	=
												new Vector3( 0, -index * _gap, 0 );
		_accessoryCon.Accessories[index].Set( item, me, owner );
		_accessoryCon.Accessories[index].Camera				= _camera.Camera;
		// Every box reports taps to OnSelected, which finds the box's index by comparing
		// references.
		_accessoryCon.Accessories[index].OnSelectedCallback	= OnSelected;
	}
	
	void OnSelected( object sender ) {
		///////////////////////////////////////////////////////////////////////
		// 배열에서 액세사리의 인덱스를 찾는다.
		int index;
		for ( index=0; index<_accessoryCon.Accessories.Length; ++index ) {
			if ( _accessoryCon.Accessories[index] == sender ) {
				break;
			}
		}
		
		// A sender that is not in the array is ignored.
		if ( index >= _accessoryCon.Accessories.Length ) return;
		
		// Tapping the equipped box unequips it. The player drops the accessory, and the global
		// record gets -1, the value Show treats as no owner.
		if ( _equippedIndex == index ) {
			//////////////////////////////////////////////////////////////////?
			// 이미 장착되어 있는 아이템인 경우
			SoundCon.Instance.PlaySound( _buttonSound1 );
			
			if ( _selectedIndex != -1 ) {
				_accessoryCon.Accessories[_selectedIndex].IsSelected = false;
			}
			_accessoryCon.Accessories[index].Equip( null );
			_player.LoadAccessory( null );
			
			global::AccessoryCon.Instance.Add( _accessoryCon.Accessories[index].Item.ID, -1, false );
			
			_equippedIndex = -1;
			_selectedIndex = -1;
			
			_status.Set( _player );
		} else if ( _selectedIndex == index ) {
			//////////////////////////////////////////////////////////////////?
			// 이미 선택되어 있는 아이템에 대한 터치인 경우
			if ( Application.loadedLevelName == "TutorialDeploy" ) {
				// Tutorial progress advances only from step 2; at any other step, the arrow and
				// the dialog are skipped.
				if ( ImmortalCon.TutorialStep == 2 ) {
					ShortArrowController.Instance.Show( 606, 405 );
					TDSManager.Instance.ShowDialog( 3 );
					ImmortalCon.TutorialStep = 3;
				}
			}
			
			// A second tap on the selected box equips it. The player's current accessory is
			// released first, then the item's previous owner loses it, and finally the item moves
			// to this player.
			SoundCon.Instance.PlaySound( _buttonSound2 );
			
			if ( _equippedIndex != -1 ) {
				_accessoryCon.Accessories[_equippedIndex].Equip( null );
				_player.LoadAccessory( null );
				
				global::AccessoryCon.Instance.Add( _accessoryCon.Accessories[_equippedIndex].Item.ID, -1, false );
			}
			
			if ( _accessoryCon.Accessories[index].Owner != null ) {
				_accessoryCon.Accessories[index].Owner.LoadAccessory( null );
			}
			_player.LoadAccessory( _accessoryCon.Accessories[index].Item );
			_accessoryCon.Accessories[index].Equip( _player );
			
			global::AccessoryCon.Instance.Add( _accessoryCon.Accessories[index].Item.ID, _player.DefPlayer.ID, false );
			
			_equippedIndex = index;
			// Equipping clears the selection, and the equipped box shows texture 1 through Equip
			// instead.
			_selectedIndex = -1;

			_status.Set( _player );
		} else {
			//////////////////////////////////////////////////////////////////?
			// 선택하는 것
			SoundCon.Instance.PlaySound( _buttonSound1 );
			
			// A plain selection only moves the highlight; nothing is equipped yet.
			if ( _selectedIndex != -1 ) {
				_accessoryCon.Accessories[_selectedIndex].IsSelected = false;
			}
			_accessoryCon.Accessories[index].IsSelected = true;
			_selectedIndex = index;
		}
	}
		
	// Callbacks ...............................................................
	public void Show( Player player ) {
		///////////////////////////////////////////////////////////////////////
		// 플레이어가 없는 경우 컨트롤러를 닫기만 한다.
		if ( player == null ) {
			// A null player closes the inventory and hides every box.
			_accessoryCon.HideAll();
			Enable( false );
			
			return;
		}
		
		///////////////////////////////////////////////////////////////////////
		// 컨트롤러를 보이도록 한다.
		Enable( true );
		
		_player = player;
		
		///////////////////////////////////////////////////////////////////////
		// 스크롤 바를 초기위치로 가도록 한다.
		_scrollBox.pixelInset = _originalScrollBoxPixelInset;

		///////////////////////////////////////////////////////////////////////
		// 전체 박스 컨트롤러를 초기위치로 가도록 한다.
		_accessoryCon.Transform.position = Vector3.zero;
		
		///////////////////////////////////////////////////////////////////////
		// 박스들의 간격을 계산한다.
		_gap = _accessorySize / _camera.Height;
		
		// Both indices reset because the boxes are refilled from the container below.
		_selectedIndex	= -1;
		_equippedIndex	= -1;
		
		int count;
		// Box index matches the container index, so the container must not hold more entries than
		// the 22 pooled boxes.
		for ( count=0; count<global::AccessoryCon.Instance.Count; ++count ) {
			DefItem item = DefItemCon.Instance.Find( global::AccessoryCon.Instance[count].itemID );
			
			AddItem( item, count, player,
					global::AccessoryCon.Instance[count].ownerID == -1
						? null : Players.Instance[Players.Instance.FindByID( global::AccessoryCon.Instance[count].ownerID )] );
			
			// Only one equipped index is kept; if several entries match the player, the last one
			// wins.
			if ( player.DefPlayer.ID == global::AccessoryCon.Instance[count].ownerID ) {
				_equippedIndex = count;
			}
		}
		
		///////////////////////////////////////////////////////////////////////
		// 컨테이너가 카메라에서 벗어나지 않기 위해서 이동할 수 있는 범위를 정한다.
		_scrollLimit = count * _gap - 1.0f;
		// This is how far the list extends beyond one camera height. For example, 10 boxes with a
		// _gap of 0.15 give 0.5. A list that fits gives a negative value, which is clamped to 0
		// and also hides the scrollbar.
		_scrollLimit = _scrollLimit > 0 ? _scrollLimit : 0;
		
		if ( _scrollLimit <= 0 ) {
			_scrollBox.enabled = false;
		} else {
			_scrollBox.enabled = true;
		}
	}
}
