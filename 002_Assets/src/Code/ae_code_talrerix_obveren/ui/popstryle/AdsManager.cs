using System;
using UnityEngine;

/// <summary>
/// The game's wrapper of its rewarded-video ad service. Stand-in: there is no ad network here, so the service is up
/// but never has an ad ready, and a request to show one ends at once unwatched.
/// </summary>
public class AdsManager
{
    private static AdsManager instance;

    public static AdsManager Instance
    {
        get
        {
            if (instance == null)
                instance = new AdsManager();
            return instance;
        }
    }

    public bool IsInitialized { get { return true; } }

    public bool IsReady { get { return false; } }

    public bool CanPlayVideoNow { get { return IsInitialized && IsReady; } }

    // the video is asked for a reward (one of RewardingVideoType)
    public void ShowAd(Action<bool> onFinished, int reward)
    {
        Debug.Log("[Ads] no ad ready for " + reward);
        if (onFinished != null)
            onFinished(false);
    }
}
