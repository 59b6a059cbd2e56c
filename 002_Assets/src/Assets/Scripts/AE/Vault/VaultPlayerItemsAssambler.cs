/*
 * Player inventory grid in the vault, split into four tab categories. SetItems stores the full
 * list, the slot count and the equipped item ids. ShowCategory then builds the display list for
 * one tab, works out which tabs have content, and redirects through SceneVault when the current
 * tab is empty. It also updates the tab buttons and the empty-state label. AddItem and RemoveItem
 * change the full list and then either switch to the tab that fits the item or rebuild the current
 * one. A scroll view reads rows through delegates that are set in Awake and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;
using Saga.Security;
using StringPair = System.Collections.Generic.KeyValuePair<string, string>;

public class VaultPlayerItemsAssambler : MonoBehaviour
{
    public AEScrollViewHandler scrollView;
    public GameObject lb_no_items;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it only points at a live instance.
    /// </summary>
    public static VaultPlayerItemsAssambler self;

    [HideInInspector]
    public List<string> equippedItemIds;

    public InventoryItemInfoList itemsAll;
    private int rowsCount;

    [HideInInspector]
    public int inventorySlotsCount;

    /// <summary>
    /// The active tab, reused by Refresh and compared in AddItem to decide whether to switch tabs.
    /// </summary>
    private VaultButton.Action category = VaultButton.Action.ShowItemsCategory1;

    private InventoryItemInfoList items = new InventoryItemInfoList();

    private int itemsPerRow = 5;

    public InventoryItemInfoList AllItems
    {
        get { return itemsAll; }
    }

    /// <summary>
    /// Occupancy counts each Points entry by its itemCount, unless the squad has an item with that
    /// Id equipped, in which case the entry adds nothing. Every other entry adds 1, even at count
    /// 0. For example, an unequipped Points entry of 4 plus one Perk gives 5, so with 5 slots a new
    /// Points item returns false.
    /// </summary>
    public bool HasFreeSlotForItem(InventoryItemInfo item)
    {

        int itemsCount = 0;
        foreach (var itemAux in itemsAll)
        {
            if (itemAux.itemType == RewardItemType.Points)
            {
                if (!SceneVault.self.SquadHasEquipedItemWithID(itemAux.Id.ToString()))
                {
                    itemsCount += itemAux.itemCount;
                }
            }
            else
            {
                itemsCount++;
            }

        }
        if (item.itemType == RewardItemType.Points)
        {
            return (itemsCount + 1 <= inventorySlotsCount);
        }

        if (itemsCount + 1 <= inventorySlotsCount)
            return true;
        else
            return itemsAll.Find(obj => obj.Id.Equals(item.Id)) != null;

    }
    
    void Awake()
    {
        self = this;
        scrollView.del_ItemsCount = InventoryItemsCount;
        scrollView.del_SetItemAtRow = InventorySetItemAtRow;
    }

    void OnDestroy()
    {
        self = null;

        // Clearing the delegates leaves the scroll view with nothing pointing back at this
        // destroyed component.
        scrollView.del_ItemsCount = null;
        scrollView.del_SetItemAtRow = null;
    }

    public void AddItem(InventoryItemInfo item, int count = 1)
    {
        item = item.Clone<InventoryItemInfo>();
        item.itemCount = count;

        AE.Utils.InventoryItemsAdd(itemsAll, item);
        AE.Utils.print("iventory received item of type : " + item.itemType); 
        // Points and ConsumableV2 stay on tab 1, Perk goes to tab 2, Consumable to tab 3, and
        // every other type to tab 4.
        VaultButton.Action act = VaultButton.Action.ShowItemsCategory1;
        if (item.itemType == RewardItemType.Points)
        {
            act = VaultButton.Action.ShowItemsCategory1;
        }
        if (item.itemType == RewardItemType.Perk)
        {
            act = VaultButton.Action.ShowItemsCategory2;
        }
        else if ((int)item.itemType == (int)RewardItemType.Consumable)
        {
            act = VaultButton.Action.ShowItemsCategory3;
        } 
        else if (item.itemType != RewardItemType.Points 
            && item.itemType != RewardItemType.Perk 
            && (int)item.itemType != (int)RewardItemType.Consumable
            && (int)item.itemType != (int)RewardItemType.ConsumableV2
        )
        {
            act = VaultButton.Action.ShowItemsCategory4;
        }

        // A different tab is opened through SceneVault.ButtonClick; the same tab is just rebuilt.
        if (act != category)
        {
            category = act;
            SceneVault.self.ButtonClick(category);
        }
        else
        {
            Refresh();
        }
    }

    public void RemoveItem(InventoryItemInfo item, int count = 1)
    {
        item.itemCount -= count;
        Refresh();
    }

    private int InventoryItemsCount()
    {
        // Rows are the ceiling of count / 5, clamped to the range 3 to 20. For example, 2 items
        // give 3 rows, 17 give 4, and 120 give 20, which is 100 cells.
        rowsCount = items == null ? 3 : Mathf.Clamp( Mathf.Max(3,Mathf.CeilToInt((float)items.Count / (float)itemsPerRow)),3,20);
        return rowsCount;
    }

    /// <summary>
    /// Cells beyond the display list receive null and are shown empty.
    /// </summary>
    private void InventorySetItemAtRow(GameObject item, int row)
    {
        for (int i = 0; i < itemsPerRow; i++)
        {
            int index = row * itemsPerRow + i;
            item.transform.GetChild(i).GetComponent<VaultItemUI>().SetItem((items != null && items.Count > index) ? items[index] : null, index);
        }
    }

    public void Refresh()
    {
        ShowCategory(category);
    }

    public void SetItems(InventoryItemInfoList items, int inventorySlotsCount, List<string> equippedItemIds)
    {
        this.itemsAll = items;
        this.inventorySlotsCount = inventorySlotsCount;
        this.equippedItemIds = equippedItemIds;
        ShowCategory(category);
    }

    /// <summary>
    /// A single pass does two jobs. It records which tabs have any content, and it fills the
    /// display list for the requested tab. Zero-count entries count for neither. Tab 1 only counts
    /// as having content while unequipped Points copies remain, and the tab 4 flag also leaves out
    /// Item.
    /// </summary>
    public void ShowCategory(VaultButton.Action category)
    {
        this.category = category;
        items.Clear();
        bool HasItemsInCAtegory1 = false;
        bool HasItemsInCAtegory2 = false;
        bool HasItemsInCAtegory3 = false;
        bool HasItemsInCAtegory4 = false;
        foreach (var ii in itemsAll)
        {
            if (ii.itemCount == 0) continue;

            if (ii.itemType == RewardItemType.Points && !HasItemsInCAtegory1 && (equippedItemIds.FindAll(obj => obj.Equals(ii.Id.ToString())).Count) < ii.itemCount)
            {
                HasItemsInCAtegory1 = true;
            }
            else if (ii.itemType == RewardItemType.Perk && !HasItemsInCAtegory2)
            {
                HasItemsInCAtegory2 = true;
            }
            else if ((int)ii.itemType == (int)RewardItemType.Consumable && !HasItemsInCAtegory3)
            {
                HasItemsInCAtegory3 = true;
            }
            else if (!HasItemsInCAtegory4 && ii.itemType != RewardItemType.Points && ii.itemType != RewardItemType.Perk && (int)ii.itemType != (int)RewardItemType.Consumable && (int)ii.itemType != (int)RewardItemType.ConsumableV2 && ii.itemType != RewardItemType.Item)
            {
                HasItemsInCAtegory4 = true;
            }

            if (category == VaultButton.Action.ShowItemsCategory1 && ii.itemType == RewardItemType.Points)
            {
                // One display entry is added per unequipped copy. For example, a count of 3 with 1
                // equipped gives 2 entries.
                int count = (equippedItemIds.FindAll(obj => obj.Equals(ii.Id.ToString())).Count);
                for(int i = 0; i < ii.itemCount - count; i++)
                {
                    items.Add(ii);
                }
            }
            else if (category == VaultButton.Action.ShowItemsCategory2 && ii.itemType == RewardItemType.Perk)
            {
                items.Add(ii);
            }
            else if (category == VaultButton.Action.ShowItemsCategory3 && (int)ii.itemType == (int)RewardItemType.Consumable)
            {
                items.Add(ii);
            }
            else if (category == VaultButton.Action.ShowItemsCategory4 && ii.itemType != RewardItemType.Points && ii.itemType != RewardItemType.Perk && (int)ii.itemType != (int)RewardItemType.Consumable && (int)ii.itemType != (int)RewardItemType.ConsumableV2)
            {
                items.Add(ii);
            }
        }
        // The list is shown from the top before any redirect below.
        scrollView.SetScrollPosition(0);
        scrollView.ReloadData();

        // An empty tab other than tab 1 sends the player back to tab 1.
        if (category != VaultButton.Action.ShowItemsCategory1 && ItemsCountOnActiveCategory == 0)
        {
            SceneVault.self.ButtonClick(VaultButton.Action.ShowItemsCategory1);
            return;
        }

        // An empty list only gets this far on tab 1. The first tab with content is then opened,
        // trying tabs in order 1 to 4.
        if (ItemsCountOnActiveCategory == 0)
        {
            if (HasItemsInCAtegory1)
            {
                SceneVault.self.ButtonClick(VaultButton.Action.ShowItemsCategory1);
                return;
            }
            else if (HasItemsInCAtegory2)
            {
                SceneVault.self.ButtonClick(VaultButton.Action.ShowItemsCategory2);
                return;
            }
            else if (HasItemsInCAtegory3)
            {
                SceneVault.self.ButtonClick(VaultButton.Action.ShowItemsCategory3);
                return;
            }
            else if (HasItemsInCAtegory4)
            {
                SceneVault.self.ButtonClick(VaultButton.Action.ShowItemsCategory4);
                return;
            }
        }


        // If no tab has content, the no-items label replaces the scroll view.
        if (!HasItemsInCAtegory1 && !HasItemsInCAtegory2 && !HasItemsInCAtegory3 && !HasItemsInCAtegory4)
        {
            lb_no_items.SetActive(true);
            scrollView.gameObject.SetActive(false);

        }
        else
        {
            lb_no_items.SetActive(false);
            scrollView.gameObject.SetActive(true);
        }


        if (ItemsCountOnActiveCategory == 0)
        {
            // With nothing shown, the selected inventory index is reset to -1.
            VaultItemUI.SelectedInventoryIndex = -1;
        }
        // Only the buttons for tabs 1, 2 and 4 get their Active and Highlighted states set here.
        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory1).Active = HasItemsInCAtegory1;
        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory2).Active = HasItemsInCAtegory2;
        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory4).Active = HasItemsInCAtegory4;

        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory1).Highlighted = category == VaultButton.Action.ShowItemsCategory1;
        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory2).Highlighted = category == VaultButton.Action.ShowItemsCategory2;
        VaultButton.GetByAction(VaultButton.Action.ShowItemsCategory4).Highlighted = category == VaultButton.Action.ShowItemsCategory4;

    }

    /// <summary>
    /// A linear search comparing each Id as a string. It returns the first match, or null when none
    /// matches.
    /// </summary>
    public InventoryItemInfo FindItemByID(string itemID)
    {
        foreach (InventoryItemInfo item in itemsAll)
        {
            SafeString id = item.Id;
            if (id.ToString().Equals(itemID)) return item;
        }
        return null;
    }

    /// <summary>
    /// Points items count once per unequipped copy, because this is the size of the display list.
    /// </summary>
    public int ItemsCountOnActiveCategory
    {
        get { return items.Count; }
    }
}
