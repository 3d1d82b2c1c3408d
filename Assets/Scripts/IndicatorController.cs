using UnityEngine;

/// <summary>
/// The store's busy indicator. IsPresent is its own flag, not the object's active state: the store
/// keeps the object active while it is open, and the list doesn't scroll while this is shown.
/// </summary>
public class IndicatorController : MonoBehaviour
{
	[SerializeField] private GUITexture _back = null;
	[SerializeField] private GUIText _ment = null;

	private bool _bPresent = false;

	public bool IsPresent
	{
		get { return _bPresent; }
	}

	void Awake()
	{
		Show(false, null);
	}

	void Start()
	{
		_ment.font = ControlTower.Instance.Fonts[(int)Common.FontKind.kStandardFont];
	}

	public void Show(bool bShow, string ment)
	{
		_bPresent		= bShow;
		_back.enabled	= bShow;
		_ment.enabled	= bShow;
		if (bShow)
		{
			_ment.text = ment;
		}
	}
}
