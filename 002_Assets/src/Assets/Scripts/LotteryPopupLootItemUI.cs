/*
 * Row of the loot list that shows one reward's icon, name, description, level, count and rarity.
 * All live rows are kept in a static list, so LotteryPopupLoot can count them and ClearAll can
 * hide and reset them. A reset row fades in again the next time it is filled, delayed according to
 * its index.
 */
using System.Collections.Generic;
using UnityEngine;

using AE;
using Saga.Common;
using Saga.Database.Entities;

/// <summary>
/// Lottery popup loot item UI.
/// </summary>
public class LotteryPopupLootItemUI : MonoBehaviour
{
	#region UI Parts
	
	public SpriteRenderer icon;
	public TMPro.TextMeshPro lb_title;
	public TMPro.TextMeshPro lb_item_lvl;
	public TMPro.TextMeshPro lb_count;
	public TMPro.TextMeshPro lb_desc;
	public tk2dBaseSprite rarity;
	
	#endregion UI Parts
	
	public static List<LotteryPopupLootItemUI> items = new List<LotteryPopupLootItemUI>();
	
	public static void ClearAll()
	{
		for (int i = 0; i < items.Count; i++)
		{
			Utils.FadeRecursive(items[i].transform, false, 0, 0, true);
			// Nulling the item marks the row as empty so SetItem replays its fade-in.
			items[i].item = null;
		}
	}

	InventoryItemInfo item;

	void Awake()
	{
		items.Add(this);
		Utils.FadeRecursive(transform, false, 0, 0, true);
	}

	void OnDestroy()
	{
		items.Remove(this);
	}
	
	public void SetItem(InventoryItemInfo item, int index)
	{
		// Only an empty row plays the fade-in, so rebinding a filled row while scrolling does not
		// flash it; the row at index 2 starts fading in after 0.6 s.
		if (this.item == null)
		{
			Utils.FadeRecursive(transform, false, 0, 0, true);
			TweenEngine.Instance.InvokeDelayed(() =>
			                                   {
				Utils.FadeRecursive(transform, true, 0.4f, 0, true);
				return false;
			                                   },
			                                   index * 0.3f);
		}

		this.item = item;

		Utils.SetSplitSprite(icon, Utils.GetSpriteIconByItemType(item));
		lb_title.text = Utils.GetItemTitle(item.name);
		lb_desc.text = item.itemType == RewardItemType.Equipment ? string.Join(" , ", Utils.GetEquipmentDesc(item)) : LocalLang.findTextWithStringId(item.description);

		setCount(item);
		lb_item_lvl.text = item.itemType == RewardItemType.Equipment ? LocalLang.findTextWithStringId("squad_lvl") + " " + item.Level.ToString() : string.Empty;

		Utils.SetRarity(rarity, item.itemType, item.rarity);
	}

	private void setCount(InventoryItemInfo item)
	{
		if (item.itemType == RewardItemType.Currency)
		{
			// A count of 0 or 1 shows no number.
			lb_count.text = item.currency.count > 1 ? item.currency.count.ToString() : string.Empty;
		}
		else
		{
			lb_count.text = item.itemCount > 1 ? item.itemCount.ToString() : string.Empty;
		}
	}
}
