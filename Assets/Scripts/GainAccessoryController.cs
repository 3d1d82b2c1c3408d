/*
 * A sliding panel that announces a gained accessory. Show(item) fills the icon, name and ability
 * text and slides the panel in; Show(null) slides it out. Once the panel has appeared, a touch
 * that ends anywhere and has not been claimed by another control dismisses it.
 */
using UnityEngine;

public class GainAccessoryController : SlidingController
{
	private static GainAccessoryController _instance;

	[SerializeField]
	private GUITexture _icon;
	[SerializeField]
	private GUIText _name;
	[SerializeField]
	private GUIText _ability;
	
	public static GainAccessoryController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}
	
	protected void Start()
	{
		base.Start();
		
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontS];
		_ability.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
	}
	
	protected void Update()
	{
		base.Update();
		
		// 터치하면 사라지게
		if (!TouchController.Instance.IsTouchUsed)
		{
			if (IsAppeared)
			{
				if (TouchController.Instance.MainTouch.kind == TouchInfo.TouchKind.kEnded)
				{
					Show(null);
				}
			}
		}
	}

	// -----------------------------------------------
	
	public void Show(DefItem item)
	{
		if (item == null) Show(false);
		else
		{
			_icon.texture = item.Resource as Texture;
			_name.text = item.Name;
			_ability.text = item.GetAbilityString();
			
			Show(true);
		}
	}
}
