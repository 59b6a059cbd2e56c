/*
 * A confirmation popup for a purchase. ShowItem stores the item and quantity, fills in the icon,
 * rarity, shortened localized title, quantity and total price, then shows the popup. DoBuyItems
 * passes the stored pair to SceneShop.AddBoughtItems.
 */
using UnityEngine;
using TMPro;
using Saga.Database.Entities;
using Saga.Common;

public class ShopBuyItemPopup : MonoBehaviour {
    
	public static ShopBuyItemPopup self;
	public UniversalSprite icon;
	public tk2dBaseSprite rarity;
	public tk2dBaseSprite icon_count;
	public TextMeshPro lb_pop_title;
	public TextMeshPro lb_title;
	public TextMeshPro lb_count;
	public TextMeshPro lb_price;

	private InventoryItemInfo item;
	private int count;

	public AEPopup pop { get; private set; }
	
	void Awake () {
		self = this;
		pop = GetComponent<AEPopup>();
    }

	void OnDestroy () {
		self = null;
	}
	
	public void ShowItem (InventoryItemInfo item, int count) {

		this.item = item;
		this.count = count;
		
		icon.SetSprite(AE.Utils.GetSpriteIconByItemType(item));
		lb_pop_title.text = LocalLang.findTextWithStringId ("shop_pop_buy_lb_title");
		AE.Utils.SetRarity( rarity, item.itemType, item.rarity );

		string t = LocalLang.findTextWithStringId (item.name);
		// Clamp(24, 0, length) gives the smaller of 24 and the title length, so longer titles are
		// cut to 24 characters and short ones stay whole.
		lb_title.text = t.Substring (0, Mathf.Clamp (24, 0, t.Length));
		lb_count.text = "x" + count;
		// Total price is quantity times unit gems, for example 3 × 40 = 120.
		lb_price.text = (count * item.costGems).ToString ();
		
		pop.Show();
	}

	public void DoBuyItems () {
		SceneShop.self.AddBoughtItems (item.itemID, count);
	}
}
