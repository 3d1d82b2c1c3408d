/*
 * Shows one randomly chosen loading tip in the small font. The tip uses a copy of the font
 * material that is coloured white, so the shared material keeps its colour. Destroy removes the
 * image and this object immediately and clears the instance.
 */
using UnityEngine;

public class LoadingTipController : MonoBehaviour
{
	private static LoadingTipController _instance;

	[SerializeField]
	private GUIText _tip;
	[SerializeField]
	private GUITexture _image;
	[SerializeField]
	private string[] _tips;

	public static LoadingTipController Instance { get { return _instance; } }

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		// The integer form of Random.Range excludes the upper bound, so index runs from 0 to
		// _tips.Length - 1.
		int index = Random.Range(0, _tips.Length);
		_tip.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_tip.material = new Material(_tip.font.material);
		
		if (_tip.material != null)
		{
			_tip.material.color = Color.white;
		}
		
		_tip.text = _tips[index];
	}
	
	public void Destroy()
	{
		DestroyImmediate(_image.gameObject);
		DestroyImmediate(gameObject);
		_instance = null;
	}
}
