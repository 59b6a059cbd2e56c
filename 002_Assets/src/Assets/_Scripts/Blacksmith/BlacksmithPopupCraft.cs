/*
 * A craft confirmation popup singleton: ShowItem stores the item as CraftItem, fills icon, title,
 * rarity and price, lays out up to five component icons centred, then shows the popup.
 */
using UnityEngine;
using Saga.Database.Entities;
using Saga.Common;

public class BlacksmithPopupCraft : MonoBehaviour
{
	public static BlacksmithPopupCraft self;

	public AEPopup pop { get; private set; }

	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro[] lb_comp_count;
	public TMPro.TextMeshPro lb_price;
	public TMPro.TextMeshPro lb_count_dec;
	public tk2dBaseSprite rarity;
	public UnityEngine.SpriteRenderer item_icon;
	public UnityEngine.SpriteRenderer[] comp_icon;

	public InventoryItemInfo CraftItem { get; private set; }

	void Awake() {
		self = this;
		pop = GetComponent<AEPopup>();
	}

	void OnDestroy() {
		self = null;
	}

	public void ShowItem (InventoryItemInfo item) {
		CraftItem = item;
		AE.Utils.SetSplitSprite(item_icon, AE.Utils.GetSpriteIconByItemType(item));
		lb_title.text = LocalLang.findTextWithStringId(item.name);
		// HighTech items show no "-1" decrement label.
		lb_count_dec.text = item.rarity == Rarity.HighTech ? string.Empty : "-1";
		AE.Utils.SetRarity(rarity, item.itemType, item.rarity);

		int crafts_code = item.items.Count;
		float offset = 3.25f;
		// xx is half the row width, so icons centre on zero; e.g. three components give xx = 3.25,
		// placing them at -3.25, 0 and 3.25.
		float xx = ((float) crafts_code * 0.5f - 0.5f) * offset;

		// Expects five slots in comp_icon and lb_comp_count; slots beyond the component count are
		// hidden.
		for(int i = 0; i < 5; i++) {
			if(i < crafts_code) {
				comp_icon[i].transform.parent.gameObject.SetActive(true);

				AE.Utils.SetSplitSprite(comp_icon[i], AE.Utils.GetSpriteIconByItemType(item.items[i].icon, item.items[i].itemType));
				lb_comp_count[i].text = item.items[i].ccount.ToString();

				Vector3 v = comp_icon[i].transform.parent.localPosition;
				v.x = i * offset - xx;
				comp_icon[i].transform.parent.localPosition = v;
			}else{
				comp_icon[i].transform.parent.gameObject.SetActive(false);
			}
		}

		lb_price.text = item.costCraft.ToString();

		pop.Show();
	}
}
