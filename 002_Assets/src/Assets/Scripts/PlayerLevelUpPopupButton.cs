/*
 * Popup button that runs the base click handling, then passes its action to
 * PlayerLevelUpPopup.self.
 */
using System;
using UnityEngine;
using ALTEVEL;

public class PlayerLevelUpPopupButton : ALTEVEL.Button
{
    public enum Action
    {
        Dismiss,
        Claim
    }
    public Action action;

    protected override void OnClick()
    {
        base.OnClick();
        PlayerLevelUpPopup.self.ButtonClick(action);
    }
}
