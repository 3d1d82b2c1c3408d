/*
 * A sliding panel that shows a unit receiving an equipment item, with the unit's face, the item's
 * icon and name, and one line per ability giving the current value and the item's change.
 * Show(null, null) slides the panel out, and so does any unclaimed touch that ends after the panel
 * has appeared.
 */
using UnityEngine;

public class GainItemController : SlidingController
{
	private static GainItemController _instance;

	[SerializeField]
	private GUITexture _title;
	[SerializeField]
	private Texture[] _titleTextures;
	[SerializeField]
	private GUITexture _icon;
	[SerializeField]
	private GUITexture _face;
	[SerializeField]
	private GUIText _name;
	[SerializeField]
	private GUIText _equipmentName;
	[SerializeField]
	private GUIText[] _abilities;
	
	public static GainItemController Instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}
	
	protected void Start()
	{
		base.Start();
		
		_name.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		_equipmentName.font = ControlTower.Instance.Fonts[(int)ControlTower.FontSize.kFontSS];
		foreach (GUIText ability in _abilities)
		{
			ability.font = ControlTower.Instance.NumFonts[(int)ControlTower.FontSize.kFontSS];
		}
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
					Show(null, null);
				}
			}
		}
	}

	// -----------------------------------------------
	
	public void Show(UnitInfo unit, DefItem item)
	{
		// Only unit is null-checked, and item is used at once after it, so callers must pass both
		// or neither.
		if (unit == null) Show(false);
		else
		{
			// _titleTextures index 1 is used for armour and index 0 for every other category.
			_title.texture = (item.ItemCategory == DefItem.Category.kArmor) ? _titleTextures[1] : _titleTextures[0];
			_icon.texture = AppHelper.GetEquipmentIcon(item.IconIndex);
			_face.texture = unit.DefChar.SmallFace;
			_name.text = unit.DefChar.Name;
			_equipmentName.text = item.Name;
			
			// Ability i of the unit is paired with item.Change[i], so Change needs at least as
			// many entries as _abilities.
			for (int i = 0; i < _abilities.Length; i++)
			{
				// For example a current value of 12 with a change of 3 reads "12(+3)", and of -3
				// "12(-3)"; positive changes are red.
				_abilities[i].text = unit.GetCurrentAbility(i) + "(" + (item.Change[i] < 0 ? "" : "+") + item.Change[i] + ")";
				_abilities[i].color = (item.Change[i] > 0) ? Color.red : Color.black;
			}
			
			Show(true);
		}
	}
}
