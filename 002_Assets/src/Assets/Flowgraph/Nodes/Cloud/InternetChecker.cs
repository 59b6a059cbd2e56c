using UnityEngine;

/// <summary>
/// Whether the device can reach the internet now (the WaitForInternet node waits on it before the cloud is used).
/// </summary>
public static class InternetChecker
{
    public static bool InternetAvaible
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
