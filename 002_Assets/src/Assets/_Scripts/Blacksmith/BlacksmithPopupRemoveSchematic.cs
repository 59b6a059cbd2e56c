/*
 * A confirmation popup singleton for removing a schematic: ShowItem sets the localized title, the
 * icon and, except for Rarity.None, the rarity sprite, then shows the popup.
 */
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;

public class BlacksmithPopupRemoveSchematic : MonoBehaviour
{
	public static BlacksmithPopupRemoveSchematic self;

	public TMPro.TextMeshPro lb_title;
	public SpriteRenderer icon;
	public tk2dBaseSprite rarity;

	private AEPopup pop;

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
		// Rarity.None hides the badge instead of looking up a sprite in R.RarityString.
		if(item.rarity == Rarity.None) {
			rarity.gameObject.SetActive(false);
		}else{
			rarity.gameObject.SetActive(true);
			rarity.SetSprite(R.RarityString[item.rarity]);
		}
		pop.Show();
	}
}
