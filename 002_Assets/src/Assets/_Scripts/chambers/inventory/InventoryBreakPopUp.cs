/*
 * Confirms breaking an item into its contents, showing the total count of contents and the item's
 * icon. On Ok it queues the break in the current scene's breakItems list and shows LootPopup with
 * the contents. When that loot popup hides, the callback updates the inventory or vault item lists
 * and then unsubscribes itself.
 */
using UnityEngine;
using Saga.Common;

public class InventoryBreakPopUp : MonoBehaviour
{
    public enum Action
    {
        Cancel,
        Ok,
    }

    public SpriteRenderer     item_icon;
    public tk2dSprite         item_rarity;
    public TMPro.TextMeshPro  lb_count;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is only valid while the popup exists.
    /// </summary>
    public static InventoryBreakPopUp self;
	AEPopup pop;
	InventoryItemInfo item;

    void Awake()
    {
        self = this;
        pop = GetComponent<AEPopup>();
    }

    void OnDestroy()
    {
        self = null;
    }

    void item_info_did_hide()
    {
        // Inventory: the contents are added, then the broken item is removed and the list
        // refreshed. Vault: one unit of the item is removed from whichever list the current
        // selection came from, and the contents go into the vault list.
        if( Chamber.CurrentChamberID.Equals("Inventory") ){
            
            for (int i = 0; i < item.items.Count; i++) {
                InventoryItemAssambler.self.AddItem(item.items[i]);
            }
            
            SceneInventory.self.itemInfoBox.UnequipSellOrBreakItem ();
            InventoryItemAssambler.self.BreakItem (item.Id);
            InventoryItemAssambler.self.Refresh ();
            InventoryItemUI.SelectedIndex = -1;

        }
        else if( Chamber.CurrentChamberID.Equals("Vault") ){
            if( VaultItemUI.SelectedInventoryIndex != -1 )
            {
                VaultItemsAssambler.self.RemoveItem(item, 1);   
            }
            else{
                VaultPlayerItemsAssambler.self.RemoveItem(item, 1);   
            }
            for (int i = 0; i < item.items.Count; i++) {
                VaultItemsAssambler.self.AddItem(item.items[i], 1);
            }
        }
        // The handler removes itself so that it runs once per confirmed break.
        LootPopup.self.Pop.OnDidHide -= item_info_did_hide;
    }

    /// <summary>
    /// Sums the counts of the contained items. For example, entries of 3 and 2 give 5, shown as
    /// "x5".
    /// </summary>
    private int EssCount(InventoryItemInfo item){
        
        int count = 0;
        for(int i = 0; i < item.items.Count; i++){
            count+=item.items[i].itemCount;
        }

        return count;
    }

	public void ShowItem (InventoryItemInfo item)
    {
		this.item = item;
        AE.Utils.print("Break Popup : " + item.ToJSON.ToString());
        lb_count.text = "x" + EssCount(item);
        AE.Utils.SetSplitSprite(item_icon,AE.Utils.GetSpriteIconByItemType(item));
        // The rarity frame is hidden only for an Artifact of Default rarity.
        if (item.rarity != Rarity.Default || item.itemType != RewardItemType.Artifact) {
            item_rarity.GetComponent<Renderer>().enabled = true;
            item_rarity.SetSprite(R.RarityString[item.rarity]);
        } else {
            item_rarity.GetComponent<Renderer>().enabled = false;
        }
        pop.Show ();
    }

    public void ButtonClick (Action action)
    {
        switch (action) {
        case Action.Cancel :
            pop.Hide ();
            break;
        case Action.Ok :

            pop.Hide ();
            if ( Chamber.CurrentChamberID.Equals("Inventory") ) {
				SceneInventory.self.breakItems.Add (new ItemIDCount (item.Id,1,false));
			}else if( Chamber.CurrentChamberID.Equals("Vault") ){
				// The last argument is true when the item was selected from the vault side.
				SceneVault.self.breakItems.Add (new ItemIDCount (item.Id,1, VaultItemUI.SelectedVaultIndex != -1));
			}
			LootPopup.self.Show (item.items);
            LootPopup.self.Pop.OnDidHide+= item_info_did_hide;
            break;
        }
    }
}
