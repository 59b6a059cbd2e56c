using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The version of each asset bundle (by kind, ResourcesLoaderType) that AssetBundleHolder downloads or takes from the
/// cache. The versions are kept in PlayerPrefs; a bundle that never had one is at version 1.
/// </summary>
public class AssetBundleVersionManager
{
	private static AssetBundleVersionManager instance;

	public static AssetBundleVersionManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AssetBundleVersionManager();
			}
			return instance;
		}
	}

	Dictionary<ResourcesLoaderType, int> versions = new Dictionary<ResourcesLoaderType, int>();

	private AssetBundleVersionManager()
	{
		foreach (ResourcesLoaderType type in ResourcesLoaderTypeHelper.Array())
		{
			versions[type] = PlayerPrefs.GetInt(PrefKey(type), 1);
		}
	}

	static string PrefKey(ResourcesLoaderType type)
	{
		return "AssetBundleVersion." + type;
	}

	public int BundleVersion(ResourcesLoaderType type)
	{
		return versions[type];
	}

	/// <summary>
	/// Keeps the versions of the bundles now in the cache.
	/// </summary>
	public void Save()
	{
		foreach (KeyValuePair<ResourcesLoaderType, int> entry in versions)
		{
			PlayerPrefs.SetInt(PrefKey(entry.Key), entry.Value);
		}
		PlayerPrefs.Save();
	}
}
