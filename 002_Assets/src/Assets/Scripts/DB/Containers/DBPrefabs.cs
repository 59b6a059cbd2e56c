/*
 * Pools instances of the prefabs held by the container, keyed by prefab name. create gets or makes
 * the list for a name and reactivates the first inactive instance in it. If there is none, it
 * instantiates a new one while the list holds fewer than maxCount objects; otherwise it returns
 * null. Instances go back to the pool by being deactivated, not by any call here.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DbPrefabs : DbContainer<GameObject>
{
    public class GameObjectList : List<GameObject>
    {
        public string listName;

        public GameObjectList(string aName)
        {
            listName = aName;
        }

        public GameObject FirstInactiveGameObjectOrNull
        {
            get
            {
                // Destroyed instances compare equal to null in Unity; they are logged and skipped
                // but stay in the list.
                foreach (GameObject go in this)
                {
                    if (go == null)
                    {
                        GameConsole.LogError("An object of type: " + listName + " was somewhat removed!");
                        continue;
                    }
                    if (!go.activeSelf)
                    {
                        return go;
                    }
                }
                return null;
            }
        }

        public GameObject FirstInactiveGameObjectOrAny
        {
            get
            {
                foreach (GameObject go in this)
                {
                    if (go == null)
                    {
                        Debug.LogError("An object of type: " + listName + " was somewhat removed!");
                        continue;
                    }
                    if (!go.activeSelf)
                    {
                        return go;
                    }   
                }
                // Falls back to the first entry, which may be active, or null for an empty list.
                return this.First;    
            }
        }

        public GameObject First
        {
            get
            {
                if (this.Count > 0)
                {
                    return this[0];
                }
                return null;
            }
        }
    }

    public class GameObjectCache : Dictionary<string, GameObjectList>
    {
      
    }

    /// <summary>
    /// Per-name limit on instances, counted over every list entry whether active, inactive or
    /// destroyed.
    /// </summary>
    public int maxCount = 5;
    public GameObjectCache pool = new GameObjectCache();

    public GameObject createANewInstance(string aName)
    {
        GameObject prefab = find(aName);
        if (prefab != null)
        {
            return Instantiate(prefab) as GameObject;
        }
        return null;
    }


    public GameObjectList listWithName(string aName)
    {
        GameObjectList list = null;
        if (!pool.ContainsKey(aName))
        {
            list = new GameObjectList(aName);
            pool.Add(aName, list);
        }
        else
        {
            list = pool[aName];
        }

        return list;
    }

    /// <summary>
    /// With maxCount 5 and five active instances, no inactive one is found and the count check
    /// fails, so null comes back. A newly made instance keeps the prefab's own active state.
    /// </summary>
    public GameObject objectFromListWithName(GameObjectList list, string aName)
    {
        GameObject go = list.FirstInactiveGameObjectOrNull;
        if (go == null)
        {
            if (list.Count < maxCount)
            {
                go = createANewInstance(aName);
                list.Add(go);
            }
        }
        else
        {
            go.SetActive(true);
        }

        return go;
    }

    public GameObject create(string aName)
    {
        
        GameObjectList list = listWithName(aName);
        GameObject go = objectFromListWithName(list, aName);

        return go;
    }

    /// <summary>
    /// The position is set only when an instance was obtained.
    /// </summary>
    public GameObject create(string aName, Vector3 position)
    {
        GameObject go = create(aName);
        if (go != null)
        {
            go.transform.position = position;
        }
        return go;
    }
}
