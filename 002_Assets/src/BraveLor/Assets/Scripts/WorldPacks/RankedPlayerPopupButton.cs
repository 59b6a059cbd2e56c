/*
 * Tab and close buttons of the leaderboard popup. They stay in the static bts list from Awake to
 * OnDestroy so the popup can find and highlight them, and a click forwards the button's action to
 * the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankedPlayerPopupButton : AE.Button {
    public static List<RankedPlayerPopupButton> bts = new List<RankedPlayerPopupButton>();
    public enum Action { Dismiss, RankGeneral, RankByCountry };
    public Action action;
    protected override void Awake() {
        base.Awake();
        bts.Add(this);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        bts.Remove(this);
    }

    protected override void OnClick() {
        base.OnClick();
        RankedPlayerPopup.self.ButtonClick(action);
    }
}
