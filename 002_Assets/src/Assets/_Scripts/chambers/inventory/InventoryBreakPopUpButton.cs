/*
 * Forwards this button's configured action to the shared InventoryBreakPopUp instance.
 */
using UnityEngine;

public class InventoryBreakPopUpButton : AE.Button {

    public InventoryBreakPopUp.Action action;

    protected override void OnClick () {
        base.OnClick ();

        InventoryBreakPopUp.self.ButtonClick (action);
    }
}
