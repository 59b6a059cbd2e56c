/*
 * A clickable vault control that forwards its action to the vault scene; live buttons are kept in
 * a static list so GetByAction can return the first with a given action, or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using AE;

public class VaultButton : AE.Button
{
    #region static
    public enum Action
    {
        Expand = 0, ExpandDismiss,
        DoExpand,
        ShowItemsCategory1, ShowItemsCategory2, ShowItemsCategory3, ShowItemsCategory4,
        ItemSell,
        ItemBreak,
        DismissInvFull
    };

    private static List<VaultButton> bts = new List<VaultButton>();

    public static VaultButton GetByAction(Action action)
    {
        foreach (var one in bts)
        {
            if (one.action == action)
                return one;
        }
        return null;
    }
    #endregion

    public Action action;

    protected override void Awake()
    {
        base.Awake();
        // Added in Awake and removed in OnDestroy, so the list holds only buttons that still
        // exist.
        bts.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        bts.Remove(this);
    }

    protected override void OnClick()
    {
        base.OnClick();
        SceneVault.self.ButtonClick(action);
    }
}
