// Stand-in for the Internet Reachability Verifier plugin (asset store): the game server here is in-process, so the
// net counts as verified whenever Application.internetReachability says the device is reachable.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status { Offline, NetVerified }

    static InternetReachabilityVerifier instance;

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("InternetReachabilityVerifier");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<InternetReachabilityVerifier>();
            }
            return instance;
        }
    }

    public Status status
    {
        get { return Application.internetReachability == NetworkReachability.NotReachable ? Status.Offline : Status.NetVerified; }
    }
}
