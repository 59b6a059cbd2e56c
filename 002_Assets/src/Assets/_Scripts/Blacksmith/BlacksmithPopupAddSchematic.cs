/*
 * A popup singleton that fills in a schematic's localized title, icon and rarity badge and then
 * shows the popup.
 */
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;

public class BlacksmithPopupAddSchematic : MonoBehaviour
{
	public static BlacksmithPopupAddSchematic self;

	public AEPopup pop { get; private set; }

	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_price;
	public SpriteRenderer icon;
	public tk2dBaseSprite rarity;

	void Awake() {
		self = this;
		pop = GetComponent<AEPopup>();
	}

	void OnDestroy() {
		self = null;
	}

	public void ShowItem(InventoryItemInfo item) {
		lb_title.text = LocalLang.findTextWithStringId(item.name);
		AE.Utils.SetSplitSprite(icon, AE.Utils.GetSpriteIconByItemType(item));
		// R.RarityString is looked up only for rarities other than None; for None the badge is
		// hidden instead.
		if(item.rarity == Rarity.None) {
			rarity.gameObject.SetActive(false);
		}else{
			rarity.gameObject.SetActive(true);
			rarity.SetSprite(R.RarityString[item.rarity]);
		}
		pop.Show();
	}
}
