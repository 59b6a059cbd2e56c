/*
 * Wraps the Google Analytics V3 tracker in a MonoBehaviour singleton that survives scene loads.
 * Awake keeps the first instance and destroys any later copy. Instance lazily builds one from a
 * Resources prefab when none exists yet. Each Log method first checks that the tracker exists. If
 * it does, the call is forwarded while canSend holds, and the call is then echoed as a GameConsole
 * warning; if it does not, a "not initialized" warning is written instead.
 */
using UnityEngine;

public partial class GoogleAnaliticsComponent : MonoBehaviour
{
    /// <summary>
    /// Shared by Awake and Instance, so whichever runs first decides which object is kept.
    /// </summary>
    private static GoogleAnaliticsComponent Current = null;
    public bool sendInDebug;
    public bool canSend{get{return true;}}
    
	/// <summary>
	/// If a scene holds a second copy, that copy sees Current already set to another object and
	/// destroys its whole GameObject.
	/// </summary>
	void Awake()
    {
        if (Current == null)
        {
            Current = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }
        else if (Current != this)
        {
            GameObject.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns null when the prefab is not found in Resources. Instantiating an active prefab runs
    /// its Awake, which already sets Current, so the assignment below stores the same component.
    /// </summary>
    public static GoogleAnaliticsComponent Instance
    {
        get
        {
            if (Current == null)
            {
                var prefab = Resources.Load<GameObject>("_google-analitics");
                if (prefab)
                {
                    GameObject go = GameObject.Instantiate(prefab);
                    GameObject.DontDestroyOnLoad(go);
                    go.name = "_google-analitics";

                    var component = go.GetComponent<GoogleAnaliticsComponent>();
                    Current = component;
                }
            }

            return Current;
        }
    }

    /// <summary>
    /// Label and value default to an empty string and zero, so callers may pass only a category and
    /// action.
    /// </summary>
    public void LogEvent(string category, string action, string label = "", long value = 0)
    {
        if (GoogleAnalyticsV3.getInstance())
        {
            if (canSend)
            {
                GoogleAnalyticsV3.getInstance().LogEvent(category, action, label, value);
            }

            // The echo goes through LogWarning, which is not gated by GameConsole.isDebugOn, so
            // every forwarded call shows in the console and the Unity log.
            GameConsole.LogWarningFormat("GoogleAnalyticsV3.LogEvent({0}, {1}, {2}, {3})", category, action, label, value);
        }
        else
        {
            GameConsole.LogWarning("GoogleAnalyticsV3 NOT INITIALIZED!");
        }
    }

    public void LogScreen(string title)
    {
        if (GoogleAnalyticsV3.getInstance())
        {
            if (canSend)
            {
                GoogleAnalyticsV3.getInstance().LogScreen(title);
            }

            GameConsole.LogWarningFormat("GoogleAnalyticsV3.LogScreen({0})", title);
        }
        else
        {
            GameConsole.LogWarning("GoogleAnalyticsV3 NOT INITIALIZED!");
        }
    }

    /// <summary>
    /// Follows the same check, forward, echo pattern as LogEvent, passing the transaction fields
    /// straight through.
    /// </summary>
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        if (GoogleAnalyticsV3.getInstance())
        {
            if (canSend)
            {
                GoogleAnalyticsV3.getInstance().LogTransaction(transID, affiliation, revenue, tax, shipping);
            }

            GameConsole.LogWarningFormat("GoogleAnalyticsV3.LogScreen({0}, {1}, {2}, {3}, {4})", transID, affiliation, revenue, tax, shipping);
        }
        else
        {
            GameConsole.LogWarning("GoogleAnalyticsV3 NOT INITIALIZED!");
        }
    }

    /// <summary>
    /// The interval is passed through unchanged as a long; the code applies no unit conversion.
    /// </summary>
    public void LogTiming(string category, long interval, string timingName, string timingLabel)
    {
        if (GoogleAnalyticsV3.getInstance())
        {
            if (canSend)
            {
                GoogleAnalyticsV3.getInstance().LogTiming(category, interval, timingName, timingLabel);
            }

            GameConsole.LogWarningFormat("GoogleAnalyticsV3.LogTiming({0}, {1}, {2}, {3})", category, interval, timingName, timingLabel);
        }
        else
        {
            GameConsole.LogWarning("GoogleAnalyticsV3 NOT INITIALIZED!");
        }
    }
}
