/*
 * Gives the player found by _objID the item _itemID, handled by category. Weapons and dual weapons
 * are loaded and then disabled, armor is loaded, and accessories are loaded and added to
 * AccessoryCon. A popup shows the item unless it is an initial item or the cutscene is skipped.
 * OnUpdate waits until neither the item popup nor the accessory popup is present.
 */
using System.IO;
using UnityEngine;

public class CSGainItem : CSObject {
	int		_itemID;
	/// <summary>
	/// When true, the item is granted without showing any popup.
	/// </summary>
	bool	_bInitial;

	public CSGainItem() {
	}
	
	public override bool Load(StringReader reader) {
		if(false == base.Load(reader)) {
			return false;
		}
		if(false == AppHelper.DoesHaveMoreData(reader, "CSGainItem::_itemID")) {
			return false;
		}
		this._itemID	= int.Parse(reader.ReadLine());
		if(false == AppHelper.DoesHaveMoreData(reader, "CSGainItem::_bInitial")) {
			return false;
		}
		this._bInitial	= bool.Parse(reader.ReadLine());
		return true;
	}
	
	public override bool OnStart(bool bSkip) {
		Player		player	= CharCon.Instance.Find(_objID) as Player ;
		if(null == player) {
			Debug.Log("Failed: p = CharCon.Instance.Find(" + _objID + ") as Player");
			return false;
		}
		DefItem		item	= DefItemCon.Instance.Find(_itemID);
		if(item.ItemCategory == DefItem.Category.kWeapon 
		   || item.ItemCategory == DefItem.Category.kDualWeapon) {
			if(false == player.LoadWeapon(item)) {
				return false;
			}
			// The weapon is loaded in a disabled state; a later EnableWeapon(true), such as the
			// one in CSLoadWeapon, turns it on.
			player.EnableWeapon(false);
			if(false == this._bInitial && false == bSkip) {
				GainItemController.Instance.Show(player, item);
			}
		} else if(item.ItemCategory == DefItem.Category.kArmor) {
			player.LoadArmor(item);
			if(false == this._bInitial && false == bSkip) {
				GainItemController.Instance.Show(player, item);
			}
		} else if(item.ItemCategory == DefItem.Category.kAccessory) {
			if(false == item.LoadResource()) {
				return false;
			}
			// If adding to the accessory store fails, the step fails before any popup is shown.
			if(false == AccessoryCon.Instance.Add(item.ID, -1, false)) {
				return false;
			}
			if(false == this._bInitial && false == bSkip) {
				GainAccessoryController.Instance.Show(item);
			}
		}
		// Items of any other category change nothing here.
		base.OnStart(bSkip);
		return true ;
	}
	
	public override bool OnUpdate() {
		return _bCompleted = (false == GainItemController.Instance.IsPresent && false == GainAccessoryController.Instance.IsPresent) ;
	}
}
