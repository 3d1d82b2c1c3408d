/*
 * Runs a store screen that persists across scenes and is driven by the GoogleIAB plugin's events.
 * When billing is reported as supported, a first inventory query only records the returned product
 * IDs. Show(true) later queries those IDs again, activates the shop and shows a waiting indicator,
 * and that second result builds one item box per product, stacked under _fatherOfItems. Update
 * runs whatever handler OnUpdate holds (wait, wait on a message box, close once it is dismissed)
 * and, when it is null, scrolls the list by vertical drag. Purchase events mark boxes as paid and
 * report the outcome in a message box.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreUIController : MonoBehaviour {
	// Singleton.
	private static StoreUIController _instance;
	
	/*******************************************
	 * checking in Awake() only
	 ******************************************/
	// references in sight
	[SerializeField] GUITexture _back;
	
	[SerializeField] IndicatorController _indicator;
	
	[SerializeField] GameObject _itemBoxPrefab;
	[SerializeField] GUIText _restoreText;
	[SerializeField] GUITextureButtonController _restore;
	[SerializeField] GUITextureButtonController _quit;
	[SerializeField] GUITexture _scrollbar;
	[SerializeField] float _scrollbarHeight;
	[SerializeField] Camera _itemCam;
	[SerializeField] float _itemHeight;
	[SerializeField] Transform _fatherOfItems;

	// other references	
	private List<StoreItemBoxController> _itemBoxes;
	private List<string> _productIdentifiers;

	// param
	[SerializeField] string _restoreMent;
	[SerializeField] string _cantOpenStoreMent;
	[SerializeField] string _productListRequestFailedMent;
	[SerializeField] string _purchaseFailedMent;
	[SerializeField] string _purchaseSuccessMent;
	[SerializeField] string _purchaseCancelledMent;
	[SerializeField] string _restoreSuccessMent;
	[SerializeField] string _restoreFailedMent;
	public string OpenScenarioMent;
	public string LevelFitMent;

	// status
	private float _lineSpacing;

	/// <summary>
	/// Per-frame state handler; while it is non-null, Update runs it instead of the scroll code, so
	/// any assigned handler also blocks scrolling.
	/// </summary>
	private OnWhateverDelegate OnUpdate;

	private bool _bShopOpened;

	/// <summary>
	/// The scrollbar's resting pixel y, captured in Awake, used as the top of its travel and
	/// restored whenever the list is rebuilt.
	/// </summary>
	private float _scrollBoxStartY;

	public static StoreUIController Instance {
		get {
			return _instance;
		}
	}

	private void Awake() {
		_itemBoxes = new List<StoreItemBoxController>();
		if(null == _itemBoxes) {
			AppHelper.Quit("Failed: _itemBoxes = new List<StoreItemBoxController>()");
			return;
		}
		_productIdentifiers = new List<string>();
		if(null == _productIdentifiers) {
			AppHelper.Quit("Failed: _productIdentifiers = new List<string>()");
			return;
		}
		
		_instance = this;
		
		_scrollBoxStartY = _scrollbar.pixelInset.y;
		
		// Keeps this single controller alive across scene loads, which is why Show checks the
		// loaded scene name to restore that scene's UI.
		DontDestroyOnLoad(gameObject);
		
		ActivateShop(false);
	}
	
	private void Start() {
		_restoreText.font = ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
		_restoreText.text = _restoreMent;

		// callbacks
		_quit.OnSelectedCallback= OnQuitButton;
		_restore.OnSelectedCallback = OnRestoreButton;
	}

	private void Update() {
		if(null != OnUpdate) {
			OnUpdate();
		}
		else if(!TouchController.Instance.IsTouchUsed && _itemBoxes.Count > 2 && !_indicator.IsPresent) {
			TouchInfo touchInfo = TouchController.Instance.MainTouch;
			if(touchInfo.kind == TouchInfo.TouchKind.kMoved) {
				// gui with landscape orientation!
				float dy = (touchInfo.currentPos.y - touchInfo.lastPos.y) / Screen.height * 2.0f;
				
				Vector3 position = _fatherOfItems.position;
				if(dy != 0.0f) {
					// Scroll range in the same units as dy: total list height minus one view. For
					// example, 5 boxes with _lineSpacing 0.3 give dyMax 0.5, so position.y is
					// clamped to [0, 0.5]. A negative dy always clamps at 0, while a positive dy
					// does nothing when the list fits (dyMax <= 0).
					float dyMax = _itemBoxes.Count * _lineSpacing - 1.0f;
					if(dy < 0.0f) {
						if(position.y + dy >= 0) {
							position.y += dy;
						}
						else {
							position.y = 0.0f;
						}
					}
					else if(dyMax > 0.0f) {
						if(position.y + dy <= dyMax) {
							position.y += dy;
						}
						else {
							position.y = dyMax;
						}
					}
					_fatherOfItems.position = position;

					Rect rect = _scrollbar.pixelInset;
					// Maps scroll progress onto the bar's travel: with dyMax 0.5 and position.y
					// 0.25, the bar sits half of _scrollbarHeight below its start.
					rect.y = _scrollBoxStartY - (dyMax <= 0 ? 0 : position.y / dyMax * _scrollbarHeight);
					_scrollbar.pixelInset = rect;

					// set touch used
					TouchController.Instance.IsTouchUsed = true;
				}
			}
		}
	}
	
	//----------------------------------
	private void ShowIndicator(bool bShow, string ment) {
		// Showing blocks every control and parks Update on the empty OnUpdateWait handler until an
		// IAB event calls this with false, which re-enables the controls and clears OnUpdate.
		if(bShow) {
			_restore.IsDisabled = true;
			_quit.IsDisabled = true;
			foreach(StoreItemBoxController itemBox in _itemBoxes) {
				itemBox.Enable(false);
			}
			
			_indicator.Show(true, ment);
			OnUpdate = OnUpdateWait;
		}
		else {
			_restore.IsDisabled = false;
			_quit.IsDisabled = false;
			foreach(StoreItemBoxController itemBox in _itemBoxes) {
				itemBox.Enable(true);
			}
			
			_indicator.Show(false, null);
			OnUpdate = null;
		}
	}
	
	private void ActivateShop(bool bActivated) {
		_back.gameObject.SetActive(bActivated);
		_indicator.gameObject.SetActive(bActivated);
		_restoreText.gameObject.SetActive(bActivated);
		// Only deactivation touches _restore; activating the shop leaves its active state as it
		// was.
		if(!bActivated) {
			_restore.gameObject.SetActive(false);
		}
		_quit.gameObject.SetActive(bActivated);
		_scrollbar.gameObject.SetActive(bActivated);
		_itemCam.gameObject.SetActive(bActivated);
		
		_bShopOpened = bActivated;
	}
	
	/// <summary>
	/// Disables controls while the message box is up. With bWillClose the whole shop closes once
	/// the box is dismissed; otherwise OnUpdateWaitMessageBox re-enables the controls.
	/// </summary>
	private void MessageBox(string ment, bool bWillClose) {
		_restore.IsDisabled = true;
		_quit.IsDisabled = true;
		foreach(StoreItemBoxController itemBox in _itemBoxes) {
			itemBox.Enable(false);
		}
		
		StoreMsgBoxController.Instance.ShowImmediately(ment, false);
		if(bWillClose) {
			OnUpdate = OnUpdateClose;
		}
		else {
			OnUpdate = OnUpdateWaitMessageBox;
		}
	}
	
	//----------------------------------
	private void OnQuitButton(object sender) {
		// Also serves as the close routine for OnUpdateClose, which passes a null sender. The
		// boxes are destroyed so the next inventory result builds a fresh list.
		_restore.IsDisabled = false;
		_quit.IsDisabled = false;
		foreach(StoreItemBoxController itemBox in _itemBoxes) {
			DestroyImmediate(itemBox.gameObject);
		}
		_itemBoxes.Clear();
		OnUpdate = null;
		
		Show(false);
	}

	private void OnBuyButton(string productIdentifier) {
		// Bound to every item box; the indicator then holds input until PurchaseSucceededEvent or
		// PurchaseFailedEvent hides it.
		GoogleIAB.purchaseProduct(productIdentifier);
		
		// indicator
		ShowIndicator(true, "Requesting...");
	}
	
	private void OnRestoreButton(object sender) {
	}
	
	//----------------------------------
	private void OnUpdateClose() {
		if(!StoreMsgBoxController.Instance.IsPresent) {
			OnQuitButton(null);
		}
	}
	
	private void OnUpdateWaitMessageBox() {
		if(!StoreMsgBoxController.Instance.IsPresent) {
			_restore.IsDisabled = false;
			_quit.IsDisabled = false;
			foreach(StoreItemBoxController itemBox in _itemBoxes) {
				itemBox.Enable(true);
			}
		}
	}
	
	private void OnUpdateWait() {
	}
	
	//----------------------------------
	private void Show(bool bShow, bool bInternal) {
		if(bShow) {
			// level title is special case.
			if(Application.loadedLevelName == "Starter") {
				TitleController.Instance.EnableAll(false);
				TitleController.Instance.HideAll(true);
			}
			
			if(!bInternal) {
				// _productIdentifiers stays empty until a first inventory query has succeeded, so
				// before that the store cannot open: the message is shown and OnUpdateClose closes
				// the store once it is dismissed.
				if(_productIdentifiers.Count > 0) {
					GoogleIAB.queryInventory(_productIdentifiers.ToArray());
					
					ActivateShop(true);
					
					// indicator
					ShowIndicator(true, "Connecting...");
				}
				else {
					StoreMsgBoxController.Instance.ShowImmediately(_cantOpenStoreMent, false);
					OnUpdate = OnUpdateClose;
					
					return;
				}
			}
		}
		else {
			// recover more
			if(Application.loadedLevelName == "Starter") {
				TitleController.Instance.EnableAll(true);
				TitleController.Instance.HideAll(false);
			}
			else if(Application.loadedLevelName == "Deploy") {
				// In the Deploy scene, closing returns to the adjust-levels panel if it has been
				// activated, and otherwise to the entry screens.
				if(AdjustLevelsController.Instance.IsActivatedYet) {
					AdjustLevelsController.Instance.Show(true);
				}
				else {
					EntryMainButtonsController.Instance.Show(true);
					EntryController.Instance.Show(true);
				}
			}
			
			ActivateShop(false);
		}
	}
	
	public void Show(bool bShow) {
		Show(bShow, false);	
	}
	
	//--------
	private void OnEnable() {
		// These subscriptions mirror OnDisable, so a disabled controller receives no billing
		// events.
		GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedEvent;
	}
	
	private void OnDisable() {
		GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedEvent;
	}
	
	private void BillingSupportedEvent() {
		string[] identifiers = new string[]{"com.sardonyx.level_fit_en", "com.sardonyx.open_scenario_en"};
		// The result arrives in QueryInventorySucceededEvent while _productIdentifiers is still
		// empty, so it only records the IDs.
		GoogleIAB.queryInventory(identifiers);
	}
	
	private void BillingNotSupportedEvent(string error) {
		StoreMsgBoxController.Instance.ShowImmediately(_cantOpenStoreMent, false);
		OnUpdate = OnUpdateClose;
	}
	private void QueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if(_productIdentifiers.Count == 0) {
			foreach(GoogleSkuInfo sku in skus) {
				_productIdentifiers.Add(sku.productId);
			}
		}
		else {
			// Boxes are rebuilt only when the shop is open and products came back. The scroll root
			// and scrollbar are reset first so the list starts at the top.
			if(_bShopOpened && skus.Count > 0) {
				// remove existing
				foreach(StoreItemBoxController itemBox in _itemBoxes) {
					DestroyImmediate(itemBox.gameObject);
				}
				_itemBoxes.Clear();
				_fatherOfItems.position = Vector3.zero;
				Rect rect = _scrollbar.pixelInset;
				rect.y = _scrollBoxStartY;
				_scrollbar.pixelInset = rect;
				
				// make boxes
				_lineSpacing = _itemHeight / _itemCam.pixelRect.height;
				
				// _lineSpacing is one item's height as a fraction of the item camera's pixel
				// height; for example, 120 over 480 gives 0.25, so boxes sit at y 0, -0.25, -0.5
				// and so on.
				int uiNo = 0;
				foreach(GoogleSkuInfo sku in skus) {					
					// paid?
					bool bPaid = false;
					// A SKU counts as paid when any owned purchase has the same product ID.
					foreach(GooglePurchase purchase in purchases) {
						if(sku.productId == purchase.productId) {
							bPaid = true;
						}
					}
					
					// new
					GameObject go = GameObject.Instantiate(_itemBoxPrefab) as GameObject;
					if(null == go) {
						// If the prefab fails to instantiate or lacks StoreItemBoxController, the
						// shop closes and keeps the boxes already built.
						Show(false);
						return;
					}
					StoreItemBoxController itemBoxController = go.GetComponent<StoreItemBoxController>();
					if(null == itemBoxController) {
						Show(false);
						return;
					}
					
					itemBoxController.OnItemBoxButtonCallback = OnBuyButton;
					
					go.transform.position = new Vector3(0.0f, -_lineSpacing * uiNo, 0.0f);
					go.transform.parent = _fatherOfItems;
					
					itemBoxController.Set(_itemCam, sku, bPaid);
					
					_itemBoxes.Add(itemBoxController);
					
					uiNo++;
				}
					
				_scrollbar.enabled = _itemBoxes.Count >= 3;
				
				// indicator
				ShowIndicator(false, null);
			}
		}
	}
	
	private void QueryInventoryFailedEvent(string error) {
		StoreMsgBoxController.Instance.ShowImmediately(_cantOpenStoreMent, false);
		OnUpdate = OnUpdateClose;
	}
	
	private void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
	}
	
	private void PurchaseSucceededEvent(GooglePurchase purchase) {
		if(_bShopOpened) {
			foreach(StoreItemBoxController itemBox in _itemBoxes) {
				if(itemBox.ProductIdentifier == purchase.productId) {
					itemBox.ChangeToPaid();
					break;
				}
			}
			
			// The indicator is hidden first, and MessageBox then disables the controls again until
			// the box is dismissed.
			ShowIndicator(false, null);
			
			MessageBox(_purchaseSuccessMent, false);
		}
	}
	
	private void PurchaseFailedEvent(string error) {
		if(_bShopOpened) {
			ShowIndicator(false, null);
			// The plugin's error text is appended on its own line in parentheses.
			MessageBox(_purchaseFailedMent + "\n(" + error + ")", false);
		}
	}
	
	private void ConsumePurchaseSucceededEvent(GooglePurchase purchase) {
	}
	
	private void ConsumePurchaseFailedEvent(string error) {
	}
}
