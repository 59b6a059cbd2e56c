/*
 * Confirm or cancel button for PurchaseConfirmPopup. On Awake it stores itself in the static slot
 * matching its action and hides the confirm button's glow. It clears that slot on destroy. Clicks
 * are forwarded to PurchaseConfirmPopup.self.
 */
using System;
using UnityEngine;
using ALTEVEL;

public class PurchaseConfirmPopupButton : ALTEVEL.Button
{
    public enum Action
    {
        Cancel,
        Confirm
    }
    public Action action;
    public tk2dBaseSprite glow;
    public static PurchaseConfirmPopupButton bt_confirm;
    public static PurchaseConfirmPopupButton bt_cancel;

    protected override void Awake()
    {
        base.Awake();

        // Only the Confirm and Cancel values exist, so each button fills exactly one slot. A
        // second button with the same action overwrites the first.
        if (action == Action.Confirm)
        {
            bt_confirm = this;
            glow.gameObject.SetActive(false);
        }
        else if (action == Action.Cancel)
        {
            bt_cancel = this;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (action == Action.Confirm)
        {
            bt_confirm = null;
        }
        else if (action == Action.Cancel)
        {
            bt_cancel = null;
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        PurchaseConfirmPopup.self.ButtonClick(action);
    }
}
