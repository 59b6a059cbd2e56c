/*
 * Inventory-scene button that forwards its configured Action to SceneInventory on click. It also
 * keeps a static list of live buttons so other code can find a button by its action.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryButton : AE.Button
{
    public enum Action
    {
        LeaveScene,
        SellItem,
        ShowItemsCategory1,
        ShowItemsCategory2,
        ShowItemsCategory3,
        ShowItemsCategory4,
        UnitPrevious,
        UnitNext,
        BreakItem,
        UseItem,
        ShowUnitInfo,
        ShowUnitInfoDesc,
        ShowUnitSkin,
    }

    public Action action;
    /// <summary>
    /// Registry of live buttons, filled in Awake and cleared in OnDestroy, so lookups never return
    /// a destroyed button.
    /// </summary>
    private static List<InventoryButton> bts = new List<InventoryButton>();

	protected override void Awake () {
        base.Awake();
        bts.Add(this);
    }

    protected override void OnDestroy () {
        base.OnDestroy();
        bts.Remove(this);
    }

    protected override void OnClick () {
        base.OnClick ();

        SceneInventory.self.ButtonClick (action);

    }

    protected override void OnToogleActive (bool active)
    {
        base.OnToogleActive (active);
    }

    /// <summary>
    /// Returns the first registered button with the matching action, or null if none matches.
    /// </summary>
    public static InventoryButton GetButtonByAction(Action action){
        foreach (var item in bts)
        {
            if(item.action == action)
                return item;
        }
        return null;
    }
}
