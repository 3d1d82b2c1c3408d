using UnityEngine;

public delegate void OnItemBoxButtonDelegate(string productIdentifier);

/// <summary>
/// One product row of the store. The rows are drawn by the store's item camera, so the buy button
/// is hit-tested through that camera. A paid product can't be bought again, and its id is kept in
/// PlayerPrefs as the key the purchase gates read.
/// </summary>
public class StoreItemBoxController : MonoBehaviour
{
	[SerializeField] private GUIText _title = null;
	[SerializeField] private GUIText _price = null;
	[SerializeField] private GUIText _description = null;
	[SerializeField] private GUITextureButtonController _buy = null;
	[SerializeField] private GUITexture _paid = null;

	private string _productIdentifier = null;
	private bool _bPaid = false;
	private OnItemBoxButtonDelegate OnItemBoxButton = null;

	public string ProductIdentifier
	{
		get { return _productIdentifier; }
	}

	public OnItemBoxButtonDelegate OnItemBoxButtonCallback
	{
		set { OnItemBoxButton = value; }
	}

	void Awake()
	{
		_buy.OnSelectedCallback = OnBuyButton;
	}

	void Start()
	{
		_title.font			= ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
		_price.font			= ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
		_description.font	= ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
	}

	public void Set(Camera itemCam, GoogleSkuInfo sku, bool bPaid)
	{
		_productIdentifier	= sku.productId;
		_title.text			= sku.title;
		_price.text			= sku.price;
		_description.text	= sku.description;
		_buy.Camera			= itemCam;

		if (bPaid)
		{
			ChangeToPaid();
		}
		else
		{
			_bPaid			= false;
			_paid.enabled	= false;
			_buy.IsHidden	= false;
		}
	}

	/// <summary>
	/// A paid item stays disabled.
	/// </summary>
	public void Enable(bool bEnabled)
	{
		_buy.IsDisabled = !bEnabled || _bPaid;
	}

	public void ChangeToPaid()
	{
		_bPaid			= true;
		_buy.IsDisabled	= true;
		_buy.IsHidden	= true;
		_paid.enabled	= true;

		// Read by AdjustLevelsController and EntryMainButtonsController.
		PlayerPrefs.SetInt(_productIdentifier, 1);
	}

	void OnBuyButton(object sender)
	{
		if (!_bPaid && OnItemBoxButton != null)
		{
			OnItemBoxButton(_productIdentifier);
		}
	}
}
