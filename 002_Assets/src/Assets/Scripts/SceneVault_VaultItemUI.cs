/*
 * One cell in either the player grid or the vault grid, chosen by isVault. Enabled cells register
 * in a static list for their side, and each side has a static selected index. Setting one index
 * clears the other, redraws the old and new cell's highlight, and empties the info box when
 * nothing is selected. Clicking a filled cell selects it and shows its info, a double click moves
 * the item to the other side, and clicking a locked vault slot opens the slot purchase popup.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;
using sagaCommon = Saga.Common;
using Saga.Database.Entities;
using TMPro;
using Saga.Common;

public class VaultItemUI : Button
{
    public SpriteRenderer icon;
    public TextMeshPro quantity;
    public tk2dBaseSprite rarity;
    public GameObject bg_selected;
    public GameObject bg_dark;
    public GameObject locked;
    public bool isVault;

    private InventoryItemInfo item;
    private bool hasItem;
    private sagaCommon.EquippmentType equipType;
    private bool autoselected = false;
    private int index = -1;

    #region static
    /// <summary>
    /// FindByIndex and FindVaultByIndex scan these lists and return the first cell whose index
    /// matches, or null.
    /// </summary>
    private static List<VaultItemUI> list = new List<VaultItemUI>();
    private static int selectedIIndex = -1;
    private static List<VaultItemUI> listV = new List<VaultItemUI>();
    private static int selectedVIndex = -1;

    public static int SelectedInventoryIndex
    {
        get { return selectedIIndex; }
        set
        {
            if (SelectedVaultIndex != -1)
                SelectedVaultIndex = -1;

            // The old and new cells are looked up before the index changes. Each then recomputes
            // its highlight against the new value, so the old one turns off and the new one turns
            // on.
            var item = FindByIndex(selectedIIndex);
            var itm = FindByIndex(value);
            selectedIIndex = value;

            if (SelectedInventoryIndex == -1 && SelectedVaultIndex == -1)
                SceneVault.self.itemInfoBox.Clear();

            if (item)
                item.ToogleSelected();
            if (itm)
                itm.ToogleSelected();
        }
    }
    public static VaultItemUI FindByIndex(int index)
    {
        foreach (var one in list)
        {
            if (one.index == index)
                return one;
        }
        return null;
    }
    public static int SelectedVaultIndex
    {
        get { return selectedVIndex; }
        set
        {
            // The two selections are exclusive. With inventory at 2 and vault at -1, setting vault
            // to 5 first sets inventory to -1, which leaves vault alone, and then stores 5.
            if (SelectedInventoryIndex != -1)
                SelectedInventoryIndex = -1;

            var item = FindVaultByIndex(selectedVIndex);
            var itm = FindVaultByIndex(value);
            selectedVIndex = value;

            if (SelectedInventoryIndex == -1 && SelectedVaultIndex == -1)
                SceneVault.self.itemInfoBox.Clear();

            if (item)
                item.ToogleSelected();
            if (itm)
                itm.ToogleSelected();
        }
    }
    public static VaultItemUI FindVaultByIndex(int index)
    {
        foreach (var one in listV)
        {
            if (one.index == index)
                return one;
        }
        return null;
    }
    public static InventoryItemInfo SelectedItem
    {
        get
        {
            // The inventory selection is read first, and the vault selection is the fallback.
            return (SelectedInventoryIndex != -1 ? FindByIndex(SelectedInventoryIndex) : FindVaultByIndex(SelectedVaultIndex)).Item;
        }
    }
    #endregion

    public InventoryItemInfo Item { get { return item; } }
    public bool HasItem { get { return hasItem; } }
    public sagaCommon.EquippmentType EquipType { get { return equipType; } }

    protected override void Awake()
    {
        base.Awake();
        // Every cell that wakes resets the inventory selection to none.
        selectedIIndex = -1;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (isVault)
            listV.Add(this);
        else
            list.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (isVault)
            listV.Remove(this);
        else
            list.Remove(this);
    }

    protected override void OnClick()
    {
        base.OnClick();
        if (item != null)
        {
            if (isVault)
            {
                SelectedVaultIndex = index;
                SceneVault.self.itemInfoBox.ShowItemInfo(item);
            }
            else
            {
                SelectedInventoryIndex = index;
                SceneVault.self.itemInfoBox.ShowItemInfo(item);
            }
        }
        else if (isVault && index >= VaultItemsAssambler.self.SlotsCount)
            AEPopup.GetPopUpByID("add_vault_slots").Show();
    }

    protected override void OnDoubleClick()
    {
        base.OnDoubleClick();
        if (item != null)
        {
            if (isVault)
                SceneVault.self.VaultPop(this);
            else
                SceneVault.self.VaultPush(this);
        }
    }

    public void SetItem(InventoryItemInfo item, int index)
    {
        this.item = item;
        this.index = index;
        equipType = EquippmentType.NONE;
        hasItem = item != null;
        if (hasItem)
        {
            locked.SetActive(false);
            icon.GetComponent<Renderer>().enabled = true;
            icon.SetSplitSprite(item.icon.GetSpriteIconByItemType(item.itemType));
            bg_dark.SetActive(true);
            rarity.SetRarity(item.itemType, item.rarity);
            // Counts show only for stacks: an RPG item or a count of 1 shows nothing, while a
            // count of 7 shows 7.
            quantity.text = item.itemType == RewardItemType.RPG_ITEM || item.itemCount < 2 ? string.Empty : item.itemCount.ToString();

            if (item.itemType == RewardItemType.RPG_ITEM)
                equipType = item.equippmentInfo.equippmentType;
        }
        else
        {
            icon.GetComponent<Renderer>().enabled = false;
            bg_dark.SetActive(false);
            rarity.gameObject.SetActive(false);
            quantity.text = string.Empty;

            if(isVault){
                // Empty vault slots beyond the purchased count show the lock; empty player slots
                // never do.
                locked.SetActive(index >= VaultItemsAssambler.self.SlotsCount);
            }else{
                locked.SetActive(false);
            }
        }
        // A reused cell recomputes its highlight for its new index.
        ToogleSelected();
    }

    public void AutoSelect()
    {
        // Runs the same path as a user click, so the selection and info box update.
        autoselected = true;
        OnClick();
        autoselected = false;
    }

    private void ToogleSelected()
    {
        bg_selected.SetActive(index == (isVault ? SelectedVaultIndex : SelectedInventoryIndex));
    }
}
