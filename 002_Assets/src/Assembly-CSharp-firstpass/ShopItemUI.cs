/*
 * A shop row for a gem-priced item with a quantity picker from 1 to 25 that wraps at both ends.
 * Buy checks count times costGems against the gem balance and subscribes to the popup's hide event
 * before opening it. When the popup hides, the handler resets the count to 1, refreshes the labels
 * and unsubscribes itself.
 */
using UnityEngine;
using System;
using Saga.Database.Entities;
using TMPro;
using Saga.Common;
using AE;

public class ShopItemUI : MonoBehaviour {

	public SpriteRenderer icon;
	public tk2dBaseSprite rarity;
	public tk2dSprite price_icon;
	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;
	public TextMeshPro lb_count;
	public TextMeshPro lb_price;
	public GameObject bt_prev;
	public GameObject bt_next;

	private InventoryItemInfo item;

	private int count = 1;
	private readonly int maxCount = 25;

	/// <summary>
	/// For example, 5 units at 30 gems need at least 150 gems.
	/// </summary>
	private bool CanBuy () {
		return count * item.costGems <= AETopMenuGems.self.Gems;
	}
	private void on_pop_buy_did_hide () {
		count = 1;
		if ( count <= 0 ) {
			SceneShop.self.scrollViewConsumables.ReloadData();
		} else {
			lb_count.text = count + "/" + maxCount;
			lb_price.text = (count * item.costGems).ToString ();
		}
		ShopBuyItemPopup.self.pop.OnDidHide -= on_pop_buy_did_hide;
	}
	private void refresh_updatable_data () {
		lb_count.text = count + "/" + maxCount;
		lb_price.text = (count * item.costGems).ToString ();
	}

	public void SetItem ( InventoryItemInfo item ) {
		this.item = item;

		AE.Utils.SetSplitSprite (icon, AE.Utils.GetSpriteIconByItemType( item ) );
		AE.Utils.SetRarity (rarity, item.itemType, item.rarity );
		lb_title.text = LocalLang.findTextWithStringId (item.name);
		lb_desc.text = LocalLang.findTextWithStringId (item.description);

		refresh_updatable_data ();
	}

	public void ButtonClick ( ShopItemUIButton.Action action ) {
		switch (action) {
		case ShopItemUIButton.Action.Buy:
			if (CanBuy ()) {
				// Subscribed just before showing and removed in the handler, so a hide resets only
				// the row that opened the popup.
				ShopBuyItemPopup.self.pop.OnDidHide += on_pop_buy_did_hide;
				ShopBuyItemPopup.self.ShowItem (item, count);
			}
			else {
				AENoFunds.self.Show (AENoFunds.Mode.Gems);
			}
			break;
		case ShopItemUIButton.Action.CountAdd:
			// Wraps around: adding at 25 returns to 1, and reducing at 1 jumps to 25.
			if ( count + 1 <= maxCount ) {
				count++;
			} else {
				count = 1;
			}
			refresh_updatable_data ();
			break;
		case ShopItemUIButton.Action.CountReduce:
			if ( count - 1 > 0 ) {
				count--;
			} else {
				count = maxCount;
			}
			refresh_updatable_data ();
			break;
		default:
			break;
		}
	}
}
