/*
 * Keeps named sprites, each with an optional alpha mask, in three parallel lists (keys, sprites,
 * masks) where one index is one entry. A static registry holds the managers, looked up by
 * GameObject name. findManagerByNameOrAdd returns a registered manager or clones one from a prefab
 * under a shared root object. If no prefab is found, it creates an empty manager instead. Sprite
 * lookups scan the lists linearly. initializeLoader is a second route that gets a manager prefab
 * from an asset bundle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Saga.Database.Entities;

/// <summary>
/// Classic ddstructure to hold sprite for later use. Can be optimized later on
/// </summary>
public class SpriteManager : MonoBehaviour {

    /// <summary>
    /// Parallel to sprites and masks; checkSpritesAndMasks pads the other two up to this list's
    /// length before any add.
    /// </summary>
    public List<string> keys;
    public List<Sprite> sprites = new List<Sprite>();
    public List<Sprite> masks = new List<Sprite>();
    public bool alphaMapSeparate = false;

    /// <summary>
    /// Returned by findSpriteByName on a miss when the caller gives no default.
    /// </summary>
    public Sprite errorSprite;

    public string directoryToParse;
    public string namesToParse;

    //hold seetings used last time
    [HideInInspector]
    public Vector2 editorOnlyPivot = new Vector2(0.5f, 0.5f);
    [HideInInspector]
    public int editorOnlyMaxSide = 2048;
    [HideInInspector]
    public int editorOnlyPixelsPerPoints = 100;
    [HideInInspector]
    public int editorOnlyTabIndex = 0;
    [HideInInspector]
    public bool editorOnlyTrimNames = false;

    /// <summary>
    /// Registry searched by findManagerByName; Awake and each creation path create it lazily when
    /// it is null.
    /// </summary>
    public static List<SpriteManager> loadedManagers;
    /// <summary>
    /// Prefab this instance was cloned from; only findManagerByNameOrAdd sets it.
    /// </summary>
    private GameObject loadedPrefab;

    private static GameObject root = null;
    /// <summary>
    /// Created on first access; once a destroyed root is gone, Unity's overloaded null check makes
    /// the next access create a fresh one.
    /// </summary>
    public static GameObject Root
    {
        get
        {
            if (root == null) root = new GameObject("SpriteManager-ROOT");
            return root;
        }
    }

    /// <summary>
    /// Destroying the root also destroys every manager parented under it.
    /// </summary>
    public static void DestroyRoot()
    {
        if (root != null)
        {
            Destroy(root);
        }
    }

    void Awake()
    {
        if (loadedManagers == null)
        {
            loadedManagers = new List<SpriteManager>();
        }
        loadedManagers.Add(this);
    }

    void OnDestroy()
    {
        // Drops the whole registry, not just this entry, so after any manager is destroyed no
        // lookup finds a manager until managers register again.
        loadedManagers = null;
    }

    /// <summary>
    /// Aim is to be used once for one sprite at a time. In case of addition the order should correspond with names
    /// </summary>
    /// <param name="sprite"></param>
    public void addSprite(Sprite sprite, Sprite alpha = null)
    {
        if (sprite != null)
        {
            this.checkSpritesAndMasks();
            keys.Add(sprite.name);
            sprites.Add(sprite);
            masks.Add(alpha);
        }

    }

    /// <summary>
    /// Aim is to be used once for one sprite at a time. In case of addition the order should correspond with names
    /// </summary>
    /// <param name="sprite"></param>
    public void addOrReplaceSprite(Sprite sprite, Sprite alpha = null)
    {
        if (sprite != null)
        {
            Debug.Log(sprite.name);
            this.checkSpritesAndMasks();
            int index = keys.IndexOf(sprite.name);

            if (index == -1)
            {
                Debug.LogFormat("Adding {0}", sprite.name);
                keys.Add(sprite.name);
                sprites.Add(sprite);
                masks.Add(alpha);
            }
            else
            {
                Debug.LogFormat("Adding {0} at {1}", sprite.name, index);
                sprites[index] = sprite;
                masks[index] = alpha;
            }

        }

    }

    /// <summary>
    /// Matches by the mask sprite's own name, so the mask must carry its entry's key name; unknown
    /// names are ignored.
    /// </summary>
    public void addAlpha(Sprite sprite)
    {
        if (sprite != null)
        {
            this.checkSpritesAndMasks();
            int index = keys.IndexOf(sprite.name);
            if (index != -1)
            {
                masks[index] = sprite;
            }
        }
    }

    public void checkSpritesAndMasks()
    {
        if (keys == null)
        {
            keys = new List<string>();
        }

        if (sprites == null)
        {
            sprites = new List<Sprite>();
        }

        // Padding repeats the last existing entry rather than null. Example: keys of 3 and sprites
        // [A] give [A, A, A]; empty masks become three nulls.
        Sprite last = sprites.Count > 0 ? sprites[sprites.Count - 1] : null;
        while (sprites.Count < keys.Count)
        {
            sprites.Add(last);
        }

        if (masks == null)
        {
            masks = new List<Sprite>();
        }

        last = masks.Count > 0 ? masks[masks.Count - 1] : null;
        while (masks.Count < keys.Count)
        {
            masks.Add(last);
        }
    }

    public void clear()
    {
        // New lists are assigned rather than the old ones emptied, so references taken earlier
        // keep the old entries.
        this.masks = new List<Sprite>();
        this.sprites = new List<Sprite>();
        this.keys = new List<string>();
    }

    /// <summary>
    /// get sprite by name, WARNING polynomial complexity O(keysCount)
    /// </summary>
    /// <param name="spriteName"></param>
    /// <returns></returns>
    public Sprite findSpriteByName(string spriteName, Sprite defaultSprite = null)
    {
        if (sprites != null)
        {
            foreach (var sprite in sprites)
            {
                if (sprite != null)
                {
                    if (sprite.name == spriteName)
                    {
                        return sprite;
                    }
                }
            }
        }

        GameConsole.LogWarningFormat("Sprite '{0}' not found in manager '{1}'", spriteName, this.gameObject.name);

        return defaultSprite == null ? errorSprite : defaultSprite;
    }

    /// <summary>
    /// get sptire and mask but WARNING polynomial complexity O(keysCount)
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="sprite"></param>
    /// <param name="alpha"></param>
    /// <returns></returns>
    public bool findSpriteAndMaskByName(string spriteName, out Sprite sprite, out Sprite alpha)
    {
        if (sprites != null)
        {
            int index = keys.IndexOf(spriteName);
            if (index != -1)
            {
                sprite = sprites.Count > index ? sprites[index] : null;
                alpha = masks != null && masks.Count > index ? masks[index] : null;

                return true;
            }
        }
        sprite = null;
        alpha = null;

        GameConsole.LogWarningFormat("Sprite '{0}' not found in manager '{1}'", spriteName, this.gameObject.name);

        return false;
    }

    /// <summary>
    /// Returns the first registered manager whose GameObject name matches exactly, or null.
    /// </summary>
    public static SpriteManager findManagerByName(string managerName)
    {
        if (loadedManagers != null)
        {
            foreach (var manager in loadedManagers)
            {
                if (manager.gameObject.name == managerName)
                {
                    return manager;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Loading manager by name either from loaded managers, or from the resources
    /// </summary>
    /// <param name="managerName"></param>
    /// <returns></returns>
    public static SpriteManager findManagerByNameOrAdd(string managerName)
    {
        SpriteManager manager = findManagerByName(managerName);
        if (manager == null)
        {
            GameObject pref;
            // Names in this list load through ResourcesLoader with a built path, for example
            // "skills" becomes "sprite_managers/skills.prefab". Any other name is a bare
            // Resources.Load path.
            if (managerName.Equals("blueprints") ||
                managerName.Equals("consumables") ||
                managerName.Equals("equippment") ||
                managerName.Equals("essences") ||
                managerName.Equals("inventory") ||
                managerName.Equals("unique-items") ||
                managerName.Equals("skills") ||
                managerName.Equals("thumbnails") ||
                managerName.Equals("npcs") ||
                managerName.Equals("persistent_actions_icons"))
            {
                pref = ResourcesLoader.Load<GameObject>(string.Format("sprite_managers/{0}.prefab", managerName), ResourcesLoaderType.SpriteManagers);
            }
            else
            {
                pref = Resources.Load<GameObject>(managerName);
            }
            if (pref != null)
            {
                if (pref.GetComponent<SpriteManager>())
                {
                    var go = Instantiate(pref);
                    // The clone goes under the shared root and is renamed to managerName, so later
                    // findManagerByName calls match it.
                    go.transform.parent = SpriteManager.Root.transform;
                    go.name = managerName;
                    manager = go.GetComponent<SpriteManager>();
                    if (manager)
                    {
                        if (loadedManagers == null)
                        {
                            loadedManagers = new List<SpriteManager>();
                        }
                        loadedManagers.Add(manager);
                        manager.loadedPrefab = pref;
                    }
                }
                else
                {
                    // A prefab lacking the component leaves manager null, and null is returned.
                    Debug.LogErrorFormat("Prefab {0} is not a sprite manager!", managerName);
                }
            }
            else
            {
                Debug.LogWarningFormat("Prefab {0} not found! Creating a hollow manager", managerName);

                // A missing prefab still yields a registered manager with no sprites, not placed
                // under Root, so later calls reuse it instead of loading again.
                manager = new GameObject() { name = managerName }.AddComponent<SpriteManager>();
                if (manager)
                {
                    if (loadedManagers == null)
                    {
                        loadedManagers = new List<SpriteManager>();
                    }
                    loadedManagers.Add(manager);
                }
            }
        }

        return manager;
    }

    /// <summary>
    /// Method find sprite in all of the loaded managers! - Polynomial complexity O(managersCount*spritesCount) - be carefull!!!
    /// </summary>
    /// <param name="spriteName"></param>
    /// <returns></returns>
    public static Sprite findSpriteInAll(string spriteName)
    {
        if (loadedManagers != null)
        {
            foreach (var manager in loadedManagers)
            {
                foreach (Sprite sprite in manager.sprites)
                {
                    if (sprite != null && sprite.name == spriteName)
                    {
                        return sprite;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Each access runs the registry scan, and loads on a miss. "characters" and "effects" are not
    /// in the list above, so they load through Resources.Load.
    /// </summary>
    public static SpriteManager Equippment { get { return SpriteManager.findManagerByNameOrAdd("equippment"); } }
    public static SpriteManager Consumables { get { return SpriteManager.findManagerByNameOrAdd("consumables"); } }
    public static SpriteManager Essences { get { return SpriteManager.findManagerByNameOrAdd("essences"); } }
    public static SpriteManager Characters { get { return SpriteManager.findManagerByNameOrAdd("characters"); } }
    public static SpriteManager Effects { get { return findManagerByNameOrAdd("effects"); } }
    public static SpriteManager Skills { get { return findManagerByNameOrAdd("skills"); } }
    /// <summary>
    /// Never loads a prefab; the "empty" manager is always created in code and registered.
    /// </summary>
    public static SpriteManager empty
    {
        get
        {
            SpriteManager manager = findManagerByName("empty");
            if (manager == null)
            {
                manager = new GameObject() { name = "empty" }.AddComponent<SpriteManager>();
                if (loadedManagers == null)
                {
                    loadedManagers = new List<SpriteManager>();
                }
                loadedManagers.Add(manager);
            }
            return manager;
        }
    }

    /// <summary>
    /// This instance serves only as the target of the two callbacks; the bundle location comes from
    /// ResourceManager's entry for managerName.
    /// </summary>
    public void initializeLoader(string managerName)
    {
        ResourceManager rm = ResourceManager.Instance;
        AssetBundleRefInfo info = rm.findAssetInfoByName(managerName);
        if (info != null)
        {
            var go = new GameObject("loader-" + managerName);
            AssetBundleHandler.Load(go, info.assetBundleURL, info.assetBundleVersion, this.OnAssetBundleLoaded, this.OnAssetBundleError);
        }
        else
        {
            Debug.LogError("No asset ref found for manager: " + managerName);
        }
    }

    void OnAssetBundleLoaded(AssetBundle bundle)
    {
        SpriteManager manager = null;
        // The clone is named after the bundle's main prefab, not the requested manager name, and
        // loadedPrefab is not set on this path.
        var pref = bundle.mainAsset as GameObject;
        if (pref.GetComponent<SpriteManager>())
        {
            var go = Instantiate(pref);
            go.transform.parent = SpriteManager.Root.transform;
            go.name = pref.name;
            manager = go.GetComponent<SpriteManager>();
            if (manager)
            {
                if (loadedManagers == null)
                {
                    loadedManagers = new List<SpriteManager>();
                }
                loadedManagers.Add(manager);
            }
        }
    }

    void OnAssetBundleError(string error)
    {
        Debug.LogError(error);
    }
}
