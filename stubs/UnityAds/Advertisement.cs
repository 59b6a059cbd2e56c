// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): there is no ad network here. The service is up, but no
// ad is ready unless a test's own call loads one (Advertisement.LoadAd); a ready ad, shown, is watched to its end at once.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly HashSet<string> ready = new HashSet<string>();

        /// <summary>
        /// Fixed true here, while Unity Ads gives false until Initialize has run.
        /// </summary>
        public static bool isInitialized { get { return true; } }

        public static bool IsReady(string placementId)
        {
            return ready.Contains(placementId);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            bool shown = ready.Remove(placementId);
            Debug.Log("[Ads] " + placementId + (shown ? " shown" : ": no ad ready"));
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(shown ? ShowResult.Finished : ShowResult.Failed);
        }

        // a test's own call: an ad of this placement has loaded
        public static void LoadAd(string placementId)
        {
            ready.Add(placementId);
        }
    }
}
