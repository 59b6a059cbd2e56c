using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// The game's wrapper of its rewarded-video ads (Unity Ads): whether a video can be watched now, and watching one
/// for a reward (one of RewardingVideoType), told back as watched to its end or not.
/// </summary>
public class AdsManager
{
    public const string RewardedPlacement = "rewardedVideo";

    private static AdsManager instance;

    /// <summary>
    /// Created on first use and kept from then on.
    /// </summary>
    public static AdsManager Instance
    {
        get
        {
            if (instance == null)
                instance = new AdsManager();
            return instance;
        }
    }

    public bool IsInitialized { get { return Advertisement.isInitialized; } }

    public bool IsReady { get { return IsInitialized && Advertisement.IsReady(RewardedPlacement); } }

    /// <summary>
    /// Same as IsReady: initialized, and the rewarded placement has an ad ready.
    /// </summary>
    public bool CanPlayVideoNow { get { return IsReady; } }

    /// <summary>
    /// reward is only logged. onFinished gets true only for ShowResult.Finished, and false for a
    /// skipped or failed show. A null onFinished is allowed.
    /// </summary>
    public void ShowAd(Action<bool> onFinished, int reward)
    {
        Debug.Log("[Ads] rewarded video for " + reward);
        Advertisement.Show(RewardedPlacement, new ShowOptions
        {
            resultCallback = result =>
            {
                if (onFinished != null)
                    onFinished(result == ShowResult.Finished);
            }
        });
    }
}
