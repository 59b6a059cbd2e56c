/*
 * A shop row for an item priced in coins or in gems. The price shown is costCoins when it is
 * nonzero, otherwise costGems. Buying checks the matching balance, then opens the buy popup for
 * one unit or shows the no-funds dialog.
 */
using UnityEngine;
using Saga.Database.Entities;
using TMPro;
using AE;

public class ShopEssenceItemUI : MonoBehaviour {

	public tk2dBaseSprite icon;
	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;
	public TextMeshPro lb_count;
	public TextMeshPro lb_price;
	public AE.Button bt_buy;

	private InventoryItemInfo item;

	void Start () {
		bt_buy.uiItem.OnClick += OnBuy;
	}

	bool CanBuy (out bool coins) {
		// coins is true whenever costCoins is nonzero. With costCoins 0 and costGems 50, the check
		// compares 50 against the gem balance.
		coins = item.costCoins == 0 ? false : true;
		return coins ? item.costCoins <= AETopMenuGold.self.Gold : item.costGems <= AETopMenuGems.self.Gems;
	}

	public void SetItem ( InventoryItemInfo item ) {
		this.item = item;

		icon.SetSprite (item.icon);
		lb_title.text = LocalLang.findTextWithStringId (item.name);
		lb_desc.text = LocalLang.findTextWithStringId (item.description);
		lb_count.text = "x" + item.itemCount;
		lb_price.text = (item.costCoins != 0 ? item.costCoins : item.costGems).ToString();
	}

	public void OnBuy () {
		bool coins;
		if ( CanBuy (out coins) ) {
			ShopBuyItemPopup.self.ShowItem (item, 1);
		} else {
			AENoFunds.self.Show ( AENoFunds.Mode.Gems );
		}
	}
}
