using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stand-in for the game's wrapper of the AppsFlyer tracking service: the AppsFlyer SDK is not part of this build,
/// so each event is printed as the rich event the wrapper would send.
/// </summary>
public class AppsFlyerManager
{
    const string PurchaseEvent = "af_purchase";
    const string ContentId = "af_content_id";

    private static AppsFlyerManager instance;
    static public AppsFlyerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AppsFlyerManager();
            }
            return instance;
        }
    }

    public void TrackInappsEvent(string sku)
    {
        var values = new Dictionary<string, string> { { ContentId, sku } };
        TrackRichEvent(PurchaseEvent, values);
    }

    void TrackRichEvent(string eventName, Dictionary<string, string> values)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var pair in values)
        {
            if (sb.Length > 0) sb.Append(", ");
            sb.Append(pair.Key).Append(": ").Append(pair.Value);
        }
        Debug.Log("AppsFlyer.trackRichEvent(" + eventName + ", {" + sb + "})");
    }
}
