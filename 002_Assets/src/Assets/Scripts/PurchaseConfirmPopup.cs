/*
 * Asks the player to confirm a purchase at a given price and currency, and reports the answer
 * through a callback. Show stores the callback, sets the price text and currency icon, and opens
 * the popup. Clicks from PurchaseConfirmPopupButton arrive at ButtonClick, which passes true for
 * Confirm or false for Cancel and then hides the popup. Each Show replaces the previous callback.
 */
using ALTEVEL;
using UnityEngine;

public class PurchaseConfirmPopup : MonoBehaviour
{
    public enum Currency
    {
        None,
        Coins,
        Gems,
        Dollars
    }
    public TMPro.TextMeshPro lb_price;
    public tk2dBaseSprite icon;

    public AEPopup pop { get; private set; }

    public static PurchaseConfirmPopup self;

    voidBool callback;


    void Awake()
    {
        self = this;
        
        pop = GetComponent<AEPopup>();
    }

    void OnDestroy()
    {
        self = null;
    }

    public void Show(Currency currency, string price, voidBool callback = null)
    {
        this.callback = callback;
        lb_price.text = price;
        // Currency None hides the icon, leaving only the price text.
        if (currency == Currency.None) icon.gameObject.SetActive(false);
        else {
            icon.gameObject.SetActive(true);
            // Each currency sets its own sprite and scale.
            switch (currency)
            {
                case Currency.Coins:
                    icon.SetSprite("a025");
                    icon.scale = Vector3.one;
                    break;
                case Currency.Dollars:
                    icon.SetSprite("a136");
                    icon.scale = Vector3.one * .9f;
                    break;
                case Currency.Gems:
                    icon.SetSprite("a024");
                    icon.scale = Vector3.one * 0.85f;
                    break;
            }
        }
		pop.Show();
    }

    public void ButtonClick(PurchaseConfirmPopupButton.Action action)
    {
        switch (action)
        {
            case PurchaseConfirmPopupButton.Action.Confirm:
                // A null callback is allowed; the popup still hides.
                if (callback != null)
                    callback(true);
			    pop.Hide();
                break;
            case PurchaseConfirmPopupButton.Action.Cancel:
                if (callback != null)
                    callback(false);
			    pop.Hide();
                break;
        }
    }
}
