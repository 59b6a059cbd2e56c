// Stand-in for the GoogleAnalyticsV3 Unity plugin: with no analytics service here, it prints each hit it would send.
using UnityEngine;

public class GoogleAnalyticsV3 : Object
{
    static GoogleAnalyticsV3 instance;

    public static GoogleAnalyticsV3 getInstance()
    {
        if (instance == null)
            instance = new GoogleAnalyticsV3 { name = "GoogleAnalyticsV3" };
        return instance;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalyticsV3] event " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
    }

    public void LogScreen(string title)
    {
        Debug.Log("[GoogleAnalyticsV3] screen " + title);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Debug.Log("[GoogleAnalyticsV3] transaction " + transID + " " + affiliation + " " + revenue);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Debug.Log("[GoogleAnalyticsV3] timing " + timingCategory + "/" + timingName + " " + timingInterval);
    }
}
