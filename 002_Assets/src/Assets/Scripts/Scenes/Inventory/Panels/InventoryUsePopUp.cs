/*
 * Confirmation popup for using an inventory item, reached through the static self. ShowItem stores
 * the item, draws its icon and rarity badge and opens the popup. ButtonClick closes it, and on Ok
 * passes the stored item to InventoryUnitAssambler's UnitUseItem.
 */
using UnityEngine;
using TMPro;
using Saga.Database.Entities;
using Saga;

public class InventoryUsePopUp : MonoBehaviour {
	public enum Action {
		Cancel,
		Ok
	}

	public SpriteRenderer item_icon;

	public tk2dSprite item_rarity;

	public tk2dSprite reward_icon;

	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so only the most recently awakened popup is
	/// reachable.
	/// </summary>
	public static InventoryUsePopUp self;

	private AEPopup pop;
	private InventoryItemInfo item;

	void Awake() {
		self = this;
		pop = GetComponent< AEPopup >();
	}

	void OnDestroy() {
		self = null;
	}

	public void ShowItem( InventoryItemInfo item ) {
		this.item = item;
		AE.Utils.SetSplitSprite( item_icon, AE.Utils.GetSpriteIconByItemType( item ));
		// Common items have no badge, so the rarity renderer is hidden and not left showing the
		// previous item's sprite.
		if ( item.rarity != Saga.Common.Rarity.COMMON ) {
			item_rarity.GetComponent< Renderer >().enabled = true;
			item_rarity.SetSprite( R.RarityString[ item.rarity ] );
		} else {
			item_rarity.GetComponent< Renderer >().enabled = false;
		}
		pop.Show();
	}

	public void ButtonClick( Action action ) {
		switch ( action ) {
		case Action.Cancel:
			pop.Hide();
			break;
		case Action.Ok:
			// The popup is hidden before the item is used, and item stays stored after either
			// action.
			pop.Hide();
			InventoryUnitAssambler.self.UnitUseItem( item );
			break;
		}
	}
}
