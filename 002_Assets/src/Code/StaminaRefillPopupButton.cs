/*
 * A stamina popup button that forwards its action to StaminaRefillPopup.self on click. It also
 * publishes itself in the static slot for its action, so the popup can relabel or enable it.
 */
using UnityEngine;
using TMPro;

public class StaminaRefillPopupButton : AE.Button
{
    public enum Action
    {
        Dismiss,
        DismissRestore,
        DismissRestoreFree
    }

    public Action action;
    public TextMeshPro label;

    public static StaminaRefillPopupButton bt_dismiss { get; private set; }
    public static StaminaRefillPopupButton bt_restore { get; private set; }
    public static StaminaRefillPopupButton bt_restore_free { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // There is one slot per action. If several buttons share an action, the last one to wake
        // fills the slot, and destroying any of them clears it.
        if (action == Action.Dismiss) bt_dismiss = this;
        if (action == Action.DismissRestore) bt_restore = this;
        if (action == Action.DismissRestoreFree) bt_restore_free = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (action == Action.Dismiss) bt_dismiss = null;
        if (action == Action.DismissRestore) bt_restore = null;
        if (action == Action.DismissRestoreFree) bt_restore_free = null;
    }

    protected override void OnClick()
	{
        base.OnClick();

        StaminaRefillPopup.self.ButtonClick(action);
    }
}
