/*
 * Shows one reward in the quest-complete popup, either as a small grid cell or as the expanded
 * view, depending on isFull. Instances add themselves to a static list in Awake and leave it in
 * OnDestroy, so FindByIndex can find the cell that SetItem gave a given index. Clicking a small
 * cell hides the popup's scroll view and shows its full item with the same reward. Clicking the
 * full item reverses that. The experience labels are hidden only when an equipment reward is
 * expanded.
 */
using UnityEngine;
using Saga;
using System.Collections.Generic;
using Saga.Database.Entities;
using TMPro;

public class AdventureQuestCompleteUIItem : AE.Button 
{
	public SpriteRenderer icon;
	public tk2dBaseSprite rarity;
	public TextMeshPro lb_title;
	public TextMeshPro[] lb_descs;
	public TextMeshPro lb_count;

	public bool isFull;

	private InventoryItemInfo item;
	private int index;

	private static List<AdventureQuestCompleteUIItem> items = new List<AdventureQuestCompleteUIItem>();

	public static AdventureQuestCompleteUIItem FindByIndex(int index)
	{
		for(int a = 0; a < items.Count; a++)
		{
			// Returns the first match. Cells that never received SetItem keep the default index 0.
			if(items[a].index == index)
				return items[a];
		}
		return null;
	}

	protected override void Awake()
	{
		base.Awake();
		items.Add(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		items.Remove(this);
	}

	protected override void OnClick ()
	{
		base.OnClick ();
		if(isFull)
		{
			AdventureQuestCompletePopUp.self.scrollView.gameObject.SetActive(true);
			AdventureQuestCompletePopUp.self.fullItem.gameObject.SetActive(false);
			AdventureQuestCompletePopUp.self.lb_exp_earn.transform.parent.gameObject.SetActive(true);
			AdventureQuestCompletePopUp.self.lb_exp_to_next_lvl.transform.parent.gameObject.SetActive(true);
			
		}
		else
		{
			AdventureQuestCompletePopUp.self.scrollView.gameObject.SetActive(false);
			AdventureQuestCompletePopUp.self.fullItem.gameObject.SetActive(true);
			AdventureQuestCompletePopUp.self.fullItem.SetItem(this.item,-1);
			if(item.itemType == Saga.Common.RewardItemType.equipment)
			{
				AdventureQuestCompletePopUp.self.lb_exp_earn.transform.parent.gameObject.SetActive(false);
				AdventureQuestCompletePopUp.self.lb_exp_to_next_lvl.transform.parent.gameObject.SetActive(false);
			}
		}
	}

	public void SetItem(InventoryItemInfo item,int index)
	{
		this.item = item;
		this.index = index;
		AE.Utils.SetSplitSprite(icon,AE.Utils.GetSpriteIconByItemType(item));
		AE.Utils.SetRarity(rarity, item.itemType, item.rarity);
		// Currency rewards take their amount from currency.count, and every other type takes it
		// from itemCount.
		int count = item.itemType == Saga.Common.RewardItemType.currency ? item.currency.count : item.itemCount;
		// A count of 0 or 1 leaves the label empty, so a count of 5 shows "5" and a count of 1
		// shows nothing.
		lb_count.text = count < 2 ? string.Empty : count.ToString();
		if(isFull)
		{
			lb_title.text = AE.Utils.GetItemTitle(item.name);
			string[] strs;
			if(item.itemType == Saga.Common.RewardItemType.equipment)
				strs = AE.Utils.GetEquipmentDesc(item);
			else
				strs = new string[]{ LocalLang.findTextWithStringId(item.description) };
			
			// Labels past the number of strings are hidden, and strings past the number of labels
			// are not shown.
			for(int a = 0; a < lb_descs.Length;a++)
			{
				if(a < strs.Length)
				{
					lb_descs[a].gameObject.SetActive(true);
					lb_descs[a].text = strs[a];
					if(a > 0)
					{
						Vector3 pos = lb_descs[a].transform.localPosition;
						// Each label after the first is stacked under the previous one: the
						// previous label's y, minus its full height (extents.y * 2), minus a 0.1
						// gap. For example, a previous label at y 0 with extents.y 0.5 puts this
						// one at -1.1.
						pos.y = lb_descs[a - 1].transform.localPosition.y - AE.Utils.GetGameObjectBounds(lb_descs[a - 1].transform).extents.y * 2 - 0.1f;
						lb_descs[a].transform.localPosition = pos;
					}
					// Forcing the mesh update after setting the text lets the next iteration
					// measure this label's new bounds rather than the old ones.
					lb_descs[a].ForceMeshUpdate();
				}
				else
				{
					lb_descs[a].gameObject.SetActive(false);
				}
			}
		}
	}
}
