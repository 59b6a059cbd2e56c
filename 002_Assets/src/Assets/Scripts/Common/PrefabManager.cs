using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds prefabs to spawn by name (e.g. the effects of a battle, "monsters-effects", "units-effects"). A manager is
/// known by the name of its object once it is loaded in the scene, as SpriteManager does for sprites.
/// </summary>
public class PrefabManager : MonoBehaviour
{
	public List<GameObject> prefabs = new List<GameObject>();

	public static List<PrefabManager> loadedManagers;

	void Awake()
	{
		if (loadedManagers == null)
		{
			loadedManagers = new List<PrefabManager>();
		}
		loadedManagers.Add(this);
	}

	void OnDestroy()
	{
		if (loadedManagers != null)
		{
			loadedManagers.Remove(this);
		}
	}

	public static PrefabManager findManagerByName(string managerName)
	{
		if (loadedManagers != null)
		{
			foreach (var manager in loadedManagers)
			{
				if (manager != null && manager.gameObject.name == managerName)
				{
					return manager;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Destroys every loaded manager (after a battle, with the prefabs they hold).
	/// </summary>
	public static void Clear()
	{
		if (loadedManagers != null)
		{
			foreach (var manager in loadedManagers.ToArray())
			{
				if (manager != null)
				{
					Destroy(manager.gameObject);
				}
			}
			loadedManagers.Clear();
		}
	}

	public GameObject findPrefabByName(string prefabName)
	{
		foreach (var prefab in prefabs)
		{
			if (prefab != null && prefab.name == prefabName)
			{
				return prefab;
			}
		}

		Debug.LogWarningFormat("Prefab '{0}' not found in manager '{1}'", prefabName, this.gameObject.name);

		return null;
	}

	/// <summary>
	/// A copy of the prefab named so, at position; null when the manager has no such prefab.
	/// </summary>
	public GameObject create(string prefabName, Vector3 position)
	{
		GameObject prefab = findPrefabByName(prefabName);
		if (prefab == null)
		{
			return null;
		}

		var go = Instantiate(prefab, position, Quaternion.identity) as GameObject;
		go.name = prefabName;
		return go;
	}
}
