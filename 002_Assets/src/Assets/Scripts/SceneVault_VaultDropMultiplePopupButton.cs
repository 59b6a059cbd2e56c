/*
 * A quantity-popup button that passes its action to the popup; the Ok button also stores itself in
 * bt_sell while it exists.
 */
using UnityEngine;
using TMPro;
using AE;

public class VaultDropMultiplePopupButton : Button
{
    public VaultDropMultiplePopup.Action action;
    public static VaultDropMultiplePopupButton bt_sell;

    protected override void Awake()
    {
        base.Awake();
        if (action == VaultDropMultiplePopup.Action.Ok)
            bt_sell = this;
    }
    protected override void OnDestroy(){
        base.OnDestroy();
        if (action == VaultDropMultiplePopup.Action.Ok)
            bt_sell = null;
    }
    protected override void OnClick()
    {
        base.OnClick();
        VaultDropMultiplePopup.self.Clicked(action);
    }
    /// <summary>
    /// When inactive, the button stops taking clicks, and both rend2 and the first child's text are
    /// drawn at 75 percent alpha.
    /// </summary>
    protected override void OnToogleActive(bool active)
    {
        base.OnToogleActive(active);

        GetComponent<Collider2D>().enabled = active;
        rend2.color = active ? Color.white : new Color(1, 1, 1, 0.75F);
        if (trans.childCount != 0)
        {
            trans.GetChild(0).GetComponent<TextMeshPro>().color = active ? Color.white : new Color(1, 1, 1, 0.75F);
        }
    }
}
