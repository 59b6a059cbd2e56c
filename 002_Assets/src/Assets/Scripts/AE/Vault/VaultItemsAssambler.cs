/*
 * Vault grid view. It keeps the full vault item list plus a flattened display list built from it,
 * and feeds the display list to a scroll view five cells per row. SetItems stores the list and the
 * slot count. AddItem, RemoveItem, UpdateVaultSlots and Refresh all rebuild through prepare_items,
 * which also reloads the scroll view and the used/total label. The scroll view pulls its row count
 * and row contents through delegates set in Awake.
 */
using PlayerItemRef = System.Int32;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;
using Saga.Security;
using TMPro;
using StringPair = System.Collections.Generic.KeyValuePair<string, string>;

public class VaultItemsAssambler : MonoBehaviour
{

	public AEScrollViewHandler scrollView;
	public TextMeshPro lb_slots;

	public static VaultItemsAssambler self;

	private InventoryItemInfoList itemsAll;
	private InventoryItemInfoList items =new InventoryItemInfoList();

	private int itemsPerRow = 5;
    public InventoryItemInfoList AllItems
    {
        get { return itemsAll; }
    }
    public int SlotsCount { get; private set; }
    /// <summary>
    /// Points entries take one display slot per unit, so they always need a free slot. Other types
    /// still fit when the vault is full if an entry with the same Id is already present. With 10
    /// slots and 10 entries shown, a Points item returns false.
    /// </summary>
    public bool HasFreeSlotsForItem(InventoryItemInfo item)
    {
        if (item.itemType == RewardItemType.Points)
        {
            return items.Count + 1 <= SlotsCount;
        }

        if (items.Count + 1 <= SlotsCount)
            return true;
        else
            return itemsAll.Find(obj => obj.Id.Equals(item.Id)) != null;

    }
    void Awake()
    {
    	self = this;
    	scrollView.del_ItemsCount = ItemsCount;
    	scrollView.del_SetItemAtRow = SetItemAtRow;

    	lb_slots.text = string.Empty;

    }

    void OnDestroy()
    {
        self = null;
    }

    private int ItemsCount()
	{
		// The division is done on integers before the cast, so the result is (SlotsCount + 5) / 5.
		// For example, 12 slots give 3 rows, and 10 slots also give 3.
		return Mathf.CeilToInt((float)((SlotsCount + itemsPerRow) / itemsPerRow));
	}

	/// <summary>
	/// col is used as the row index. Cells past the end of the display list get null and show as
	/// empty.
	/// </summary>
	private void SetItemAtRow(GameObject obj, int col)
	{
		for(int i=0;i<itemsPerRow;i++)
		{
			int index = col * itemsPerRow + i;
			obj.transform.GetChild(i).GetComponent<VaultItemUI>().SetItem((items != null && items.Count > index) ? items[index] : null,index);
		}
	}

	/// <summary>
	/// Zero-count entries and ConsumableV2 entries are left out. A Points entry with count 3
	/// becomes three display entries; every other kept entry becomes one.
	/// </summary>
	private void prepare_items()
	{
		items.Clear();
		for (int i = 0; i < itemsAll.Count;i++ )
		{
            var item = itemsAll[i];
            if (item.itemCount == 0) continue;

            if (item.itemCount != 0 && item.itemType == RewardItemType.Points)
			{
				for(int count = 0;count<item.itemCount;count++)
				{
					items.Add(item);
				}
			}
			else if (item.itemCount != 0 && item.itemType == RewardItemType.Perk)
			{
				items.Add(item);
			}
            else if (item.itemCount != 0 && (int)item.itemType == (int)RewardItemType.Consumable)
			{
				items.Add(item);
			}
			else if (item.itemCount != 0 && item.itemType!=RewardItemType.Points && item.itemType != RewardItemType.Perk && (int)item.itemType != (int)RewardItemType.Consumable && (int)item.itemType != (int)RewardItemType.ConsumableV2 )
			{
				items.Add(item);
			}
		}
        scrollView.ReloadData();
		lb_slots.text = items.Count.ToString()+ "/" + SlotsCount;
	}

	public void SetItems(InventoryItemInfoList items, int slots)
	{
		SlotsCount = slots;
        itemsAll = items;
        prepare_items();
	}

    public void Refresh()
    {
        prepare_items();
    }

    public void UpdateVaultSlots(int slots)
	{
		this.SlotsCount = slots;
        this.prepare_items();
    }

    /// <summary>
    /// counter follows the display order by adding a Points entry's count, or 1 for any other
    /// entry. A counter of 12 scrolls to row 2.
    /// </summary>
    public void ScrollToNewItemWithID(string id)
    {
        int counter = 0;
        for (int i = 0; i < itemsAll.Count; i++)
        {
            var item = itemsAll[i];
            if (item.itemCount == 0) continue;

            if (item.Id.ToString().Equals(id.ToString()))
            {
                int row = Mathf.FloorToInt((float)counter / (float)itemsPerRow);
                scrollView.SetScrollPositionAtRowAnimated(row);
                break;
            }

            counter += item.itemType == RewardItemType.Points ? item.itemCount : 1;
            
        }
    }

    public InventoryItemInfo FindItemByID(string itemID)
    {
        foreach (InventoryItemInfo item in itemsAll)
        {
            SafeString id = item.Id;
            if (id.ToString().Equals(itemID)) return item;
        }
        return null;
    }

    public void AddItem(InventoryItemInfo item, int count = 1)
    {
        // The item is cloned so the caller's object keeps its own count.
        item = item.Clone<InventoryItemInfo>();
        item.itemCount = count;

        AE.Utils.InventoryItemsAdd(itemsAll, item);
        prepare_items();
    }

    public void RemoveItem(InventoryItemInfo item, int count =1)
    {
        // This changes the given object in place. Once its count reaches 0, prepare_items drops it
        // from the grid.
        item.itemCount -= count;
        prepare_items();
    }
}
