// Stand-in for the GoogleAnalyticsV3 Unity plugin: with no analytics service here, it prints each hit it would send
// and keeps it (Hits) for the tests to read.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : Object
{
    static GoogleAnalyticsV3 instance;

    // the hits sent, oldest first, as printed
    public readonly List<string> Hits = new List<string>();

    public static GoogleAnalyticsV3 getInstance()
    {
        if (instance == null)
            instance = new GoogleAnalyticsV3 { name = "GoogleAnalyticsV3" };
        return instance;
    }

    void Send(string hit)
    {
        Hits.Add(hit);
        Debug.Log("[GoogleAnalyticsV3] " + hit);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Send("event " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
    }

    public void LogScreen(string title)
    {
        Send("screen " + title);
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Send("transaction " + transID + " " + affiliation + " " + revenue);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Send("timing " + timingCategory + "/" + timingName + " " + timingInterval);
    }
}
