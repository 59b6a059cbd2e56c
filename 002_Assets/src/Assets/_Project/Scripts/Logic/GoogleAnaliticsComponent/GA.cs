using UnityEngine;

/// <summary>
/// The game's design and business analytics events. With no analytics service here, each event is printed as it
/// would be sent.
/// </summary>
public static class GA
{
    public static void EventDesign(string eventName)
    {
        EventDesign(eventName, 0f);
    }

    public static void EventDesign(string eventName, float value)
    {
        Debug.LogFormat("[GA] design {0} = {1}", eventName, value);
    }

    // a purchase with real money; the next purchase with gems is the first after it
    public static void EventBusiness(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
    {
        Debug.LogFormat("[GA] business {0} {1} {2}:{3} cart {4}", currency, amount, itemType, itemId, cartType);
        UserPrefs.SetBoolWithKey(UserPrefsKey.key_first_purchase_for_gems_after_buy_gems, true);
    }

    // A purchase with gems: the first one after the player bought gems is told apart from the others.
    public static void FirstPurchaseForGemsAndAfterGemsPurchase(string itemId, int gems)
    {
        bool first = UserPrefs.GetBoolWithKey(UserPrefsKey.key_first_purchase_for_gems_after_buy_gems);
        EventDesign(EnumClassGAEvent.name(first ? GAEvent.PURCHASED_ITEM_FIRST : GAEvent.PURCHASED_ITEM_CYCLE) + (first ? "_first_" : "_") + itemId, gems);
        if (first)
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_first_purchase_for_gems_after_buy_gems, false);
    }
}
