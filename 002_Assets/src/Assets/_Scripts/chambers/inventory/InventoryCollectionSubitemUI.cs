/*
 * Fills one row of the collection list with the item's localized title, description, icon and
 * rarity frame. It also appends the count the player owns, read from InventoryItemAssambler, when
 * more than one is owned. For example, owning 3 adds " x3" in the FFC000 colour after the title.
 */
using System.Text;
using UnityEngine;

public class InventoryCollectionSubitemUI : MonoBehaviour {

    public TMPro.TextMeshPro lb_title;
    public TMPro.TextMeshPro lb_desc;
    public SpriteRenderer    icon;
    public tk2dSprite        rarity;

    public void SetItem(InventoryItemInfo item){
        StringBuilder strBuild=new StringBuilder(LocalLang.findTextWithStringId(item.name));
        lb_desc.text = LocalLang.findTextWithStringId(item.description);
        AE.Utils.SetSplitSprite(icon,AE.Utils.GetSpriteIconByItemType(item.icon,item.itemType));
        var pItem = InventoryItemAssambler.self.FindItemByID(item.Id);
        // If the player does not own the item, no count is appended.
        if(pItem ==null){
            AE.Utils.SetSplitSprite(icon,AE.Utils.GetSpriteIconByItemType(item.icon,item.itemType));
        }
        else{
            AE.Utils.SetSplitSprite(icon,AE.Utils.GetSpriteIconByItemType(item.icon,item.itemType));
            if(pItem.itemCount>1){
                strBuild.Append("     <#FFC000>x" + pItem.itemCount + "</color>");
            }
        }
        lb_title.text = strBuild.ToString();
        // Default rarity hides the frame. Any other rarity picks its sprite name from
        // R.RarityString.
        if (item.rarity != Saga.Common.Rarity.Default) {
            rarity.GetComponent<Renderer>().enabled = true;
            rarity.SetSprite(R.RarityString[item.rarity]);
        } else {
            rarity.GetComponent<Renderer>().enabled = false;
        }
    }
}
