/*
 * Loads a prefab by name, optionally clones it under this object, hands the asset and clone to a
 * callback, and optionally destroys itself. Every instance joins a static list in Awake and leaves
 * it in OnDestroy, so Clear can destroy all of them at once. Start does the loading, and
 * StartWithCallback and StartWithCallbackEx re-enter it. Those methods set the callback and fields
 * first and toggle the object's active state. If Start has already run once, they call it
 * directly, since Unity runs Start only once per component. NewLoader wraps this for a fresh
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class ResourseAsyncLoader : MonoBehaviour
{
    public string resourceName;
    public bool spawnInScene;
    public bool autoDestroy;
    /// <summary>
    /// Real time at which the last Start began; callFinishedLoading subtracts it to log how long
    /// the load took.
    /// </summary>
    private float t0;
    /// <summary>
    /// Becomes true on the first Start and stays true, so later StartWithCallback calls know they
    /// must run the load themselves.
    /// </summary>
    private bool started;

    /// <summary>
    /// Shared registry of live loaders, kept by Awake and OnDestroy and emptied by Clear.
    /// </summary>
    public static List<ResourseAsyncLoader> loaders = new List<ResourseAsyncLoader>();

    static Dictionary<string, int> mv;

    void Awake()
    {
        ResourseAsyncLoader.loaders.Add(this);
    }

    void OnDestroy()
    {
        ResourseAsyncLoader.loaders.Remove(this);
    }

    void Start()
    {
        started = true;
        t0 = Time.realtimeSinceStartup; //start the timer

        // Only "SoundManager-Battle" goes through ResourcesLoader with the Audio type; every other
        // name uses Resources.Load. Either way the result, null when nothing is found, goes to
        // callFinishedLoading within this same call.
        switch (resourceName)
        {
            case "SoundManager-Battle":
                callFinishedLoading(ResourcesLoader.Load<GameObject>(resourceName, ResourcesLoaderType.Audio));
                break;
            default:
                callFinishedLoading(Resources.Load<GameObject>(resourceName));
                break;
        }
    }

    /// <summary>
    /// The second argument is null unless spawnInScene is set and the loaded asset is a GameObject.
    /// </summary>
    public delegate void OnSuccessCallback(UnityEngine.Object asset, GameObject spawnedObject);
    public event OnSuccessCallback OnSuccessHandler;

    /// <summary>
    /// Destroy is deferred to the end of the frame, so each loader's OnDestroy runs after this
    /// Clear and finds nothing left to remove.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < ResourseAsyncLoader.loaders.Count; i++)
        {
            Destroy(ResourseAsyncLoader.loaders[i].gameObject);
        }

        ResourseAsyncLoader.loaders.Clear();
    }

    public void StartWithCallback(OnSuccessCallback callback)
    {
        this.OnSuccessHandler = callback;

        // Deactivating first makes the following SetActive(true) a real re-enable even when the
        // object is already active.
        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(true);

        if (started)
        {
            Start();
        }
    }

    public void StartWithCallbackEx(OnSuccessCallback callback,
        string aName,
        bool spawn = true,
        bool destroy = false)
    {
        // These fields are set before activation so the Start that Unity runs later, or the direct
        // call below, loads the new name with the new flags.
        resourceName = aName;
        spawnInScene = spawn;
        autoDestroy = destroy;

        this.OnSuccessHandler = callback;

        if (this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
        }

        this.gameObject.SetActive(true);

        if (started)
        {
            Start();
        }
    }

    /// <summary>
    /// Defaults differ from StartWithCallbackEx: nothing is spawned and the loader object destroys
    /// itself right after the callback.
    /// </summary>
    public static ResourseAsyncLoader NewLoader(string resourceName,
        OnSuccessCallback callback,
        bool spawn = false, 
        bool destroy = true)
    {
        GameObject obj2 = new GameObject(resourceName);
        ResourseAsyncLoader loader = obj2.AddComponent<ResourseAsyncLoader>();

        loader.StartWithCallbackEx(callback, resourceName, spawn, destroy);

        return loader;
    }

    IEnumerator LoadAsync()
    {
        ResourceRequest loadAsync = Resources.LoadAsync<GameObject>(resourceName);

        while (!loadAsync.isDone)
        {
            yield return 0;
        }

        this.callFinishedLoading(loadAsync.asset);
    }

    private void callFinishedLoading(UnityEngine.Object obj)
    {
        // Example: Start at 10.00 s and finish at 10.25 s log a total of 0.25 seconds.
        float t1 = Time.realtimeSinceStartup; //stop the timer

        float total = t1 - t0; //get the difference
        GameConsole.LogWarningFormat("Finished loading prefab {0}. Total time = {1} secons(s)", resourceName, total);

        GameObject spawned = null;
        if (spawnInScene)
        {
            var gameObj = obj as GameObject;
            if (gameObj != null)
            {
                spawned = Instantiate(gameObj);
                spawned.name = resourceName;
                // Parenting under the loader means an autoDestroy also removes the spawned clone
                // along with this object.
                spawned.transform.parent = this.transform;
            }
            else
            {
                GameConsole.LogErrorFormat("Prefab {0} is not a game object. Can spawn only game objects!", resourceName);
            }
        }

        /* no null reference exception */
        if (OnSuccessHandler != null)
        {
            OnSuccessHandler(obj, spawned);
        }

        // Destruction comes after the callback so the handler still gets this loader's objects.
        if (autoDestroy)
        {
            Destroy(gameObject);
        }
    }
}
