/*
 * Routes a click in the premium popup to the single action chosen in the inspector. The button can
 * hide a popup, buy the pack at its index, switch the shop category, or start the free-gems
 * reward.
 */
using UnityEngine;
using System;
using AE;

public class BuyPremiumPopUpButton : Button
{
    public enum Action
    {
        SelectOption,
        DismissPremiumPopup,
        PurchaseNotValidDismiss,
		CategoryGems,
		CategoryKeys,
		CategoryDeals,
        WatchVideoFreeGems,
    }

    public Action action = Action.SelectOption;

    /// <summary>
    /// Pack index passed to PurchaseAndValidateForIndex. It is read only for SelectOption, and
    /// stays -1 until BuyPremiumPopupItem.SetItem assigns it.
    /// </summary>
    public int index = -1;


    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnClick()
    {
        base.OnClick();
        switch (action)
        {
            case Action.DismissPremiumPopup:
                BuyPremiumPopUp.Instance.Popup.Hide();
                break;
            case Action.SelectOption:
                BuyPremiumPopUp.Instance.PurchaseAndValidateForIndex(index);
                break;
            case Action.PurchaseNotValidDismiss:
                AEPopup.GetPopUpByID("purchase_not_valid").Hide();
                break;
			case Action.CategoryGems:
				// Category buttons call Show only when the mode differs, so tapping the tab that
				// is already open does nothing.
				if (BuyPremiumPopUp.Instance.mode != BuyPremiumPopUp.Mode.Gems)
					BuyPremiumPopUp.Instance.Show (BuyPremiumPopUp.Mode.Gems);
				break;
			case Action.CategoryKeys:
				if (BuyPremiumPopUp.Instance.mode != BuyPremiumPopUp.Mode.Keys)
					BuyPremiumPopUp.Instance.Show (BuyPremiumPopUp.Mode.Keys);
				break;
			case Action.CategoryDeals:
				if (BuyPremiumPopUp.Instance.mode != BuyPremiumPopUp.Mode.Deals)
					BuyPremiumPopUp.Instance.Show (BuyPremiumPopUp.Mode.Deals);
				break;
            case Action.WatchVideoFreeGems:
                BuyPremiumPopUp.Instance.GetFreeGems();
                break;
        }
    }

}
