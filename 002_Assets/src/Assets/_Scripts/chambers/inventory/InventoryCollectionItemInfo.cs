/*
 * Panel that shows a collection item's title, description, icon and rarity above a scrolling list
 * of its contained items. The scroll view pulls its row count from ItemsCount and fills each row
 * via SetItemAtRow. Both read cols, which ShowItem replaces before calling ReloadData.
 */
using UnityEngine;

public class InventoryCollectionItemInfo : MonoBehaviour {
    public AEScrollViewHandler scrollCollectionItems;
    public GameObject          top_desc;
    public TMPro.TextMeshPro   lb_title;
    public TMPro.TextMeshPro   lb_desc;
    public SpriteRenderer      icon;
    public tk2dSprite          rarity;

    public static InventoryCollectionItemInfo self;

    InventoryItemInfoList cols;

    void Awake(){
        self = this;
    }

    /// <summary>
    /// The scroll delegates are hooked up before the panel is hidden, so they are ready before
    /// ShowItem can reload data.
    /// </summary>
    void Start(){
        scrollCollectionItems.del_ItemsCount = ItemsCount;
        scrollCollectionItems.del_SetItemAtRow = SetItemAtRow;
        gameObject.SetActive(false);
    }

    void OnDestroy(){
        self = null;
    }

    private int ItemsCount ()
    {
        // A null cols, set by ShowItem(null), yields zero rows and so an empty list.
        return cols==null ? 0 : cols.Count;
    }

    private void SetItemAtRow (GameObject obj, int index)
    {
       obj.GetComponent<InventoryCollectionSubitemUI>().SetItem(cols[index]);
    }

    public void ShowItem(InventoryItemInfo item){

        gameObject.SetActive(true);
        // A null item shows the panel with no header and an empty list.
        if(item==null){
            top_desc.SetActive(false);
            cols = null;
            scrollCollectionItems.ReloadData();
            return;
        }
        top_desc.SetActive(true);
        this.cols = item.items;
        lb_title.text = LocalLang.findTextWithStringId(item.name);
        lb_desc.text = LocalLang.findTextWithStringId(item.description);
        AE.Utils.SetSplitSprite(icon,AE.Utils.GetSpriteIconByItemType(item.icon,item.itemType));
        if (item.rarity != Saga.Common.Rarity.Default) {
            rarity.GetComponent<Renderer>().enabled = true;
            rarity.SetSprite(R.RarityString[item.rarity]);
        } else {
            rarity.GetComponent<Renderer>().enabled = false;
        }
        scrollCollectionItems.ReloadData();
    }

    public void Hide(){
        gameObject.SetActive(false);
    }
}
