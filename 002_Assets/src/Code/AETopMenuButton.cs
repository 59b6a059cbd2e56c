using UnityEngine;
using System.Collections.Generic;

// The buttons of the top menu: the player's profile, the premium store (gems), the stamina refill and back (leaves the
// screen as it says, AETopMenu.OnLeaveSceneDelegated, or for the last one).
public class AETopMenuButton : AE.Button
{
    public enum Action
    {
        ShowPopupPlayerInfo,
        ShowPopupPremiumCurrency,
        ShowPopupStaminaRefill,
        Back
    }

    public Action action;

    /// <summary>
    /// Static registry of the buttons that exist now. Awake adds each one and OnDestroy removes it,
    /// so FindByAction sees only live buttons.
    /// </summary>
    static List<AETopMenuButton> bts = new List<AETopMenuButton>();
    /// <summary>
    /// Returns the first button with that action, or null if there is none.
    /// </summary>
    public static AETopMenuButton FindByAction(Action action) { return bts.Find(obj => obj.action == action); }

    protected override void Awake()
    {
        base.Awake();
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

        switch (action)
        {
            case Action.ShowPopupPlayerInfo:
                PlayerProfilePopup.self.Show();
                break;
            case Action.ShowPopupPremiumCurrency:
                BuyPremiumPopUp.Instance.Show(BuyPremiumPopUp.Mode.Gems);
                break;
            case Action.ShowPopupStaminaRefill:
                AETopMenuStamina.RefillStaminaRequest();
                break;
            case Action.Back:
                // A screen that sets OnLeaveSceneDelegated takes over Back. Without one, the last
                // level is loaded.
                if (AETopMenu.OnLeaveSceneDelegated != null)
                    AETopMenu.OnLeaveSceneDelegated();
                else
                    AE.Utils.LoadLastLevel();
                break;
        }
    }
}
