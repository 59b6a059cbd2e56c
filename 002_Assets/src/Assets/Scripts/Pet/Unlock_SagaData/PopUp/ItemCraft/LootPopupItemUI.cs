/*
 * Fills one loot-list row from an InventoryItemInfo: split-sprite icon, title, description, level,
 * count and rarity frame. Equipment rows show joined equipment stats and a level label. All other
 * rows show the item's localized description and an empty level. The count label stays empty for a
 * count of 0 or 1, reading currency.count for currency and itemCount otherwise.
 */
using UnityEngine;

public class LootPopupItemUI : MonoBehaviour
{
	public SpriteRenderer icon;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_item_lvl;
	public TMPro.TextMeshPro lb_count;
	public TMPro.TextMeshPro lb_desc;
	public tk2dBaseSprite rarity;
	private InventoryItemInfo item;
	
	public void	SetItem(InventoryItemInfo item, int index)
	{
		this.item = item;
		AE.Utils.SetSplitSprite(this.icon, AE.Utils.GetSpriteIconByItemType(item));
		this.lb_title.text = AE.Utils.GetItemTitle(item.name);
		this.lb_desc.text = ((item.itemType != Saga.Common.RewardItemType.EQUIPMENT) ? LocalLang.findTextWithStringId(item.description) : string.Join(" , ", AE.Utils.GetEquipmentDesc(item)));
		this.setCount(item);
		this.lb_item_lvl.text = ((item.itemType != Saga.Common.RewardItemType.EQUIPMENT) ? string.Empty : (LocalLang.findTextWithStringId("squad_lvl") + " " + item.Level));
		AE.Utils.SetRarity(this.rarity, item.itemType, item.rarity);
	}
	private void setCount (InventoryItemInfo item)
	{
		if (item.itemType == Saga.Common.RewardItemType.CURRENCY) {
			// A currency row takes its amount from the currency sub-object rather than from
			// itemCount.
			this.lb_count.text = ((item.currency.count <= 1) ? string.Empty : item.currency.count.ToString ());
		} else {
			this.lb_count.text = ((item.itemCount <= 1) ? string.Empty : item.itemCount.ToString ());
		}
	}
}
