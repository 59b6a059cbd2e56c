/*
 * Runs the vault screen, where items move between the player's inventory grid and the vault grid
 * and can be sold or broken. On entry it loads vault, inventory and squad data in one combined
 * request, records both item sets as id-to-count maps, and fills the two grids. Moves, sales and
 * breaks change only the local grids and pending lists. When the player leaves, the leave hook
 * appends the sell, break and vault-update requests and then loads the previous level. Other vault
 * components reach this scene through the static self field, which is set in Awake and cleared in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AE;
using sagaCommon = Saga.Common;
using Saga.Database.Entities;
using TMPro;
using Saga.Common;

public class SceneVault : Chamber
{
    public TextMeshPro lb_vlt_exp_cost;
    public InventoryItemInfoBox itemInfoBox;

    /// <summary>
    /// Static handle that buttons, drag cells and popups call into; it is null once the scene
    /// object is destroyed.
    /// </summary>
    public static SceneVault self;
    /// <summary>
    /// Vault data from the latest entry; ButtonClick reuses its VaultExpandCost when slots are
    /// bought.
    /// </summary>
    private RequestVaultItems.Data dataVault;
    /// <summary>
    /// Party loaded on entry; SquadHasEquipedItemWithID reads it, so it is usable only after the
    /// load callback has run.
    /// </summary>
    private RequestPlayerParty.PlayerPartyResult squad;

    [HideInInspector]
    public VaultButton.Action itemsCategory = VaultButton.Action.ShowItemsCategory1;
    /// <summary>
    /// Item id to count as loaded on entry; UpdateVault compares these with the grids at exit to
    /// decide whether an update is needed.
    /// </summary>
    private Dictionary<string, int> inItemsVault = new Dictionary<string, int>();
    private Dictionary<string, int> inItemsInventory = new Dictionary<string, int>();
    private InventoryItemSellInfoList soldItems = new InventoryItemSellInfoList();
    [HideInInspector]
    public ItemIDCountList breakItems = new ItemIDCountList();

    protected override void Awake()
    {
        base.Awake();

        self = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        self = null;
    }

    protected override void Enter()
    {
        // Per-visit state is reset so a later visit neither compares against nor resends the
        // previous one.
        inItemsVault.Clear();
        inItemsInventory.Clear();

        soldItems.Clear();

        breakItems.Clear();

        itemsCategory = VaultButton.Action.ShowItemsCategory1;

        // RequestData passes a finish action, which is called only after both grids are filled.
        AETopMenu.self.RequestData(delegate(voidEmpty finilize)
        {
            PlayerData.AppendRequestVaultItems();
            UnifiedRequest.Instance.Send(delegate(DBOutput data)
            {
                dataVault = PlayerData.VaultItems;
                // A missing list becomes an empty one, so the loops and the grid still work when
                // the vault holds no items.
                if (dataVault.items == null)
                    dataVault.items = new InventoryItemInfoList();

                foreach (InventoryItemInfo oneItem in dataVault.items)
                {
                    // Dictionary.Add throws on a repeated key, so each Id must appear only once in
                    // the list.
                    inItemsVault.Add(oneItem.Id, oneItem.itemCount);
                }

                lb_vlt_exp_cost.text = dataVault.VaultExpandCost.ToString();

                // Append player inventory items
                RequestPlayerInventory.PlayerInventoryResult playerInventory = PlayerData.Inventory;
                foreach (InventoryItemInfo oneItem in playerInventory.items)
                {
                    inItemsInventory.Add(oneItem.Id, oneItem.itemCount);
                }
                Utils.print(" PLAYER ITEMS : " + playerInventory.ToJSON);

                squad = PlayerData.Squad;

                List<string> squadEquippedItems = new List<string>();

                // Collects the ids of items worn by squad units; the player grid receives them
                // together with the inventory.
                foreach (UnitInfo unit in squad.units)
                {
                    foreach (EquippmentInfo item in unit.EquippedItems)
                        if(item.ItemID.ToString() != null)
                            if (item.ItemID.ToString().Length > 0)
                                squadEquippedItems.Add(item.ItemID.ToString());
                }

                // base.Enter runs only after the data has arrived, just before the grids are
                // filled.
                base.Enter();

                VaultPlayerItemsAssambler.self.SetItems(playerInventory.items, playerInventory.InventorySize, squadEquippedItems);
                VaultItemsAssambler.self.SetItems(dataVault.items, dataVault.VaultSize);

                finilize();

            });
        });


        // At leave, the sell and break requests are appended before the vault update, and all of
        // them are queued ahead of loading the previous level.
        AETopMenu.OnLeaveSceneDelegated = () => {
            SellItems();
            BreakItems();
            UpdateVault();
            Utils.LoadLastLevel();
        };
    }

    protected override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// Shows one category in the player grid, scrolls it to the top, and selects the cell at index
    /// 0 if it is registered, which also refreshes the info box.
    /// </summary>
    private void switch_category(VaultButton.Action category){

        itemsCategory = category;

        VaultPlayerItemsAssambler.self.ShowCategory(itemsCategory);
        VaultPlayerItemsAssambler.self.scrollView.SetScrollPosition(0);

        VaultItemUI item = VaultItemUI.FindByIndex(0);
        if (item)
            item.AutoSelect();
    }

    /// <summary>
    /// Compares the grids' current contents with the maps recorded in Enter. Only when something
    /// changed does it append a vault update carrying the full contents of both sides. It appends
    /// requests but does not send them. Example: a vault of {A:3} at entry and {A:2} now has equal
    /// sizes but a different count, so the update is queued.
    /// </summary>
    private void UpdateVault()
    {
        // Append vault items
        Dictionary<string, int> outItemsVault = new Dictionary<string, int>();
        foreach (InventoryItemInfo oneItem in VaultItemsAssambler.self.AllItems)
        {
            outItemsVault.Add(oneItem.Id, oneItem.itemCount);
        }

        // Append player items
        Dictionary<string, int> outItemsInventory = new Dictionary<string, int>();
        foreach (InventoryItemInfo oneItem in VaultPlayerItemsAssambler.self.AllItems)
        {
            outItemsInventory.Add(oneItem.Id, oneItem.itemCount);
        }

        // Check if in != out
        bool different = (inItemsVault.Count != outItemsVault.Count) || (inItemsInventory.Count != outItemsInventory.Count);
        if (!different)
        {
            foreach (var inPair in inItemsVault)
            {
                if (!outItemsVault.ContainsKey(inPair.Key) || outItemsVault[inPair.Key] != inPair.Value)
                {
                    different = true;
                    break;
                }
            }
        }
        if (!different)
        {
            foreach (var inPair in inItemsInventory)
            {
                if (!outItemsInventory.ContainsKey(inPair.Key) || outItemsInventory[inPair.Key] != inPair.Value)
                {
                    different = true;
                    break;
                }
            }
        }
        // Send server request if need
        if (different)
        {
            PlayerData.AppendRequestInventory();
            PlayerData.AppendRequestVaultItems();
            UnifiedRequest.Instance.AppendRequest(RequestMode.VaultUpdate);
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendInputField(InputParam.VaultPItems, dictionaryToList(outItemsInventory));
            UnifiedRequest.Instance.AppendInputField(InputParam.VaultVItems, dictionaryToList(outItemsVault));
        }
    }

    /// <summary>
    /// Appends a single request carrying every sale made on this visit; when there are no sales,
    /// nothing is appended.
    /// </summary>
    private void SellItems()
    {
        if (soldItems.Count > 0)
        {
            UnifiedRequest.Instance.AppendRequest(RequestMode.SellItems);
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendInputField(InputParam.SellItems, Utils.GetSoldItems(soldItems));
        }
    }

    private void BreakItems()
    {
        if (breakItems.Count > 0)
        {
            UnifiedRequest.Instance.AppendRequest(RequestMode.BreakItems);
            UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
            UnifiedRequest.Instance.AppendInputField(InputParam.BreakItems, breakItems);
            // When the combined request completes, the break result is passed to PlayerData to
            // refresh the inventory.
            UnifiedRequest.Instance.OnComplete(delegate(DBOutput data){
                PlayerData.Inventory_RefreshBreakEssencesID(data.BreakItem);
            });
        }
    }


    private ItemIDCountList dictionaryToList(Dictionary<string, int> dict)
    {
        ItemIDCountList list = new ItemIDCountList();
        foreach (var pair in dict)
        {
            list.Add(new ItemIDCount(pair.Key, pair.Value));
        }
        return list;
    }

    /// <summary>
    /// Returns true when any squad unit wears an item whose id text equals id; Enter must already
    /// have loaded squad.
    /// </summary>
    public bool SquadHasEquipedItemWithID( string id ){

        for (int i = 0; i < squad.units.Count; i++) {
            for (int j = 0; j < squad.units[i].EquippedItems.Count; j++) {
                if( squad.units[i].EquippedItems[j].ItemID.ToString().Equals( id ) )
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves an item from the player grid to the vault. When the vault has a free slot, RPG items
    /// and single items move at once, the selection is cleared, and the vault scrolls to the item.
    /// Stacks of more than one open the quantity popup in deposit mode. With no free slot, the drag
    /// is cancelled so the icon returns, and the slot purchase popup opens.
    /// </summary>
    public void VaultPush(VaultItemUI vuiItem)
    {
        if (VaultItemsAssambler.self.HasFreeSlotsForItem(vuiItem.Item))
        {
            if (vuiItem.Item.itemType == sagaCommon.RewardItemType.RPG_ITEM || vuiItem.Item.itemCount == 1)
            {
                GoogleAnaliticsComponent.Instance.LogEvent("vault", "deposit", vuiItem.Item.itemID, vuiItem.Item.itemCount);
                AESoundManager.Instance.PlaySFX("inv_equip");
                InventoryItemInfo item = vuiItem.Item;
                VaultPlayerItemsAssambler.self.RemoveItem(item);
                VaultItemsAssambler.self.AddItem(item);
                VaultItemUI.SelectedInventoryIndex = -1;
                VaultItemsAssambler.self.ScrollToNewItemWithID(item.Id);
            }
            else
                VaultDropMultiplePopup.self.ShowItem(vuiItem.Item, true);
        }
        else
        {
            vuiItem.GetComponent<VaultItemDragndrop>().DragCancelPublic();
            AEPopup.GetPopUpByID("add_vault_slots").Show();
        }
    }

    /// <summary>
    /// Mirror of VaultPush for taking items out of the vault. It checks the player grid for room,
    /// uses the quantity popup in withdraw mode for stacks, and shows the inventory-full popup when
    /// there is no room.
    /// </summary>
    public void VaultPop(VaultItemUI vuiItem)
    {
        if (VaultPlayerItemsAssambler.self.HasFreeSlotForItem(vuiItem.Item))
        {
            if (vuiItem.Item.itemType == sagaCommon.RewardItemType.RPG_ITEM || vuiItem.Item.itemCount == 1)
            {
                AESoundManager.Instance.PlaySFX("inv_unequip");
                InventoryItemInfo item = vuiItem.Item;
                VaultItemsAssambler.self.RemoveItem(item);
                VaultPlayerItemsAssambler.self.AddItem(item);
                VaultItemUI.SelectedInventoryIndex = -1;
            }
            else
                VaultDropMultiplePopup.self.ShowItem(vuiItem.Item, false);
        }
        else
        {
            vuiItem.GetComponent<VaultItemDragndrop>().DragCancelPublic();
            AEPopup.GetPopUpByID("inv_fullv").Show();
        }
    }

    public void ButtonClick(VaultButton.Action action)
    {
        // Only category actions are ever stored in itemsCategory, so this skips only a repeat
        // click on the category already shown.
        if (itemsCategory == action)
            return;

        switch (action)
        {
            case VaultButton.Action.DoExpand:
                AEPopup.GetPopUpByID("add_vault_slots").Hide();
                // The gem check uses the local balance. After the server replies, the cost is
                // subtracted locally and the vault grows by the returned slot count.
                if (dataVault.VaultExpandCost <= AETopMenuGems.self.Gems)
                {
                    UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
                    UnifiedRequest.Instance.AppendRequest(RequestMode.VaultAddSlots);
                    UnifiedRequest.Instance.Send(delegate(DBOutput data)
                    {
                        GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "service_expansion_vault", dataVault.VaultExpandCost);
                        AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - dataVault.VaultExpandCost, false);
                        VaultItemsAssambler.self.UpdateVaultSlots(data.VaultAddedSlots.SlotsCount);

                        GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_expansion_vault", dataVault.VaultExpandCost);
                    });
                }
                else
                    AENoFunds.self.Show(AENoFunds.Mode.Gems);
                break;
            case VaultButton.Action.Expand:
                AEPopup.GetPopUpByID("add_vault_slots").Show();
                break;
            case VaultButton.Action.ExpandDismiss:
                AEPopup.GetPopUpByID("add_vault_slots").Hide();
                break;
            case VaultButton.Action.ShowItemsCategory1:
                switch_category(action);
                break;
            case VaultButton.Action.ShowItemsCategory2:
                switch_category(action);
                break;
            case VaultButton.Action.ShowItemsCategory3:
                switch_category(action);
                break;
            case VaultButton.Action.ShowItemsCategory4:
                switch_category(action);
                break;
            case VaultButton.Action.ItemBreak:
                InventoryBreakPopUp.self.ShowItem(VaultItemUI.SelectedItem);
                break;
            case VaultButton.Action.ItemSell:
                InventorySellPopUp.self.ShowItem(VaultItemUI.SelectedItem);
                break;
            case VaultButton.Action.DismissInvFull:
                AEPopup.GetPopUpByID("inv_fullv").Hide();
                break;
        }
    }

    /// <summary>
    /// Records a sale of itemsCount units of the selected item, credits the top-menu balance at
    /// once, and lowers the count in the grid the item came from. Coins are used when the item has
    /// a coin price, otherwise gems; for example, 3 units at 10 coins adds 30 gold. The sale's
    /// third field is true when the item came from the player grid.
    /// </summary>
    public void SellSelectedItem(int itemsCount)
    {
        soldItems.Add(new InventoryItemSellInfo(VaultItemUI.SelectedItem.Id, itemsCount, VaultItemUI.SelectedInventoryIndex != -1));
        GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "given", VaultItemUI.SelectedItem.itemID, itemsCount * VaultItemUI.SelectedItem.costGems);
        if (VaultItemUI.SelectedItem.costCoins != 0)
            AETopMenuGold.self.UpdateGold(AETopMenuGold.self.Gold + itemsCount * VaultItemUI.SelectedItem.costCoins, true);
        else
            AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems + itemsCount * VaultItemUI.SelectedItem.costGems, true);

        if (VaultItemUI.SelectedInventoryIndex != -1)
        {
            InventoryItemInfo itemInfo = VaultPlayerItemsAssambler.self.FindItemByID(VaultItemUI.SelectedItem.Id);
            itemInfo.itemCount -= itemsCount;
            VaultPlayerItemsAssambler.self.Refresh();
        }
        else
        {
            InventoryItemInfo itemInfo = VaultItemsAssambler.self.FindItemByID(VaultItemUI.SelectedItem.Id);
            itemInfo.itemCount -= itemsCount;
            VaultItemsAssambler.self.Refresh();
        }

        VaultItemUI.SelectedInventoryIndex = -1;
        VaultItemUI.SelectedVaultIndex = -1;

        self.itemInfoBox.Clear();
    }
}
