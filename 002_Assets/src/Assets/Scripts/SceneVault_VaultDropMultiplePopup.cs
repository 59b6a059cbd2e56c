/*
 * Quantity picker used when a stack of more than one item is moved between the player grid and the
 * vault. ShowItem stores the item and the direction, fills in the title, icon and rarity, sets the
 * count to 1 and opens the popup. The arrow actions step the count with wraparound, and Ok moves
 * that many units. Closing without Ok refreshes both grids so they redraw their current state.
 */
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;
using TMPro;
using AE;

public class VaultDropMultiplePopup : MonoBehaviour
{
    public enum Action
    {
        Left = 0,
        Right,
        Ok,
        Cancel
    };
    public SpriteRenderer icon;
    public tk2dSprite rarity;
    public TextMeshPro title;
    public TextMeshPro quantity;
    public GameObject sellCountBlock;

    public static VaultDropMultiplePopup self;
    private AEPopup popup;
    private InventoryItemInfo item;
    private int count;
    private bool invToVlt;
    /// <summary>
    /// Stays true unless Ok was pressed; the hide handler uses it to tell a cancel from a confirm,
    /// then resets it.
    /// </summary>
    private bool cancel = true;
    public int SellCount { get { return count; } }
    public int SellCountMax { get { return item.itemCount; } }

    void Awake()
    {
        self = this;
        popup = GetComponent<AEPopup>();
        // The hide handler is attached on each show and detaches itself when it runs, so it fires
        // once per opening.
        popup.OnWillShow += delegate()
        {
            popup.OnWillHide += pop_on_did_hide;
        };
    }

    void OnDestroy()
    {
        self = null;
    }

    private void pop_on_did_hide()
    {
        popup.OnWillHide -= pop_on_did_hide;
        if (cancel)
        {
            VaultItemsAssambler.self.Refresh();
            VaultPlayerItemsAssambler.self.Refresh();
        }
        cancel = true;
    }

    public void ShowItem(InventoryItemInfo item, bool invToVlt)
    {
        this.invToVlt = invToVlt;
        this.item = item;
        count = 0;

        string title = AE.Utils.GetItemTitle(item.name);
        // Mathf.Clamp(22, 0, length) gives the smaller of 22 and the title length: a 30-character
        // title is cut to 22, and a 10-character one stays whole.
        this.title.text = title.Substring(0, Mathf.Clamp(22, 0, title.Length));
        this.quantity.text = "0/" + item.itemCount;
        icon.SetSplitSprite(item.icon.GetSpriteIconByItemType(item.itemType));

        if (item.rarity != Rarity.COMMON && item.itemType != RewardItemType.CURRENCY_SOFT && item.itemType != RewardItemType.COINS)
        {
            rarity.GetComponent<Renderer>().enabled = true;
            rarity.SetSprite(R.RarityString[item.rarity]);
        }
        else
            rarity.GetComponent<Renderer>().enabled = false;

        // The count was just set to 0, so one Right step makes it 1 and writes the label.
        Clicked(Action.Right);

        popup.Show();
    }

    public void Clicked(Action bt_type)
    {
        switch (bt_type)
        {
            case Action.Left:
                // Left wraps from 1 to the full stack: with 5 units, 1 goes to 5.
                if (count > 1)
                {
                    count -= 1;
                    UpdateUI();
                }
                else if (count == 1)
                {
                    count = item.itemCount;
                    UpdateUI();
                }
                break;
            case Action.Right:
                // Right wraps from the full stack back to 1: with 5 units, 5 goes to 1.
                if (count < item.itemCount)
                {
                    count += 1;
                    UpdateUI();
                }
                else if (count == item.itemCount)
                {
                    count = 1;
                    UpdateUI();
                }
                break;
            case Action.Cancel:
                popup.Hide();
                break;
            case Action.Ok:
                // Cleared before Hide so the hide handler skips its refresh.
                cancel = false;
                if (invToVlt)
                {
                    AESoundManager.Instance.PlaySFX("inv_equip");
                    VaultPlayerItemsAssambler.self.RemoveItem(item, count);
                    VaultItemsAssambler.self.AddItem(item, count);
                    VaultItemUI.SelectedInventoryIndex = -1;
                    VaultItemsAssambler.self.ScrollToNewItemWithID(item.Id);

                    GoogleAnaliticsComponent.Instance.LogEvent("vault", "deposit", item.itemID, item.itemCount);
                }
                else
                {
                    AESoundManager.Instance.PlaySFX("inv_unequip");
                    VaultItemsAssambler.self.RemoveItem(item, count);
                    VaultPlayerItemsAssambler.self.AddItem(item, count);
                    VaultItemUI.SelectedInventoryIndex = -1;
                }
                popup.Hide();
                break;
        }
    }

    private void UpdateUI()
    {
        quantity.text = count + "/" + item.itemCount;
    }
}
