using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads an asset of the game by name and kind: from the resources inside the build (on Android the expansion file,
/// see SceneInit), else from the asset bundle of that kind once it is downloaded (AssetBundleHolder).
/// </summary>
public static class ResourcesLoader
{
	public static T Load<T>(string name, ResourcesLoaderType type) where T : Object
	{
		T asset = Resources.Load<T>(ResourcePath(name));
		AssetBundleHolder.AssetBundleHandler bundle = asset == null ? BundleOf(type) : null;
		if (bundle != null)
		{
			return bundle.Load<T>(name);
		}

		return asset;
	}

	static AssetBundleHolder.AssetBundleHandler BundleOf(ResourcesLoaderType type)
	{
		try
		{
			return AssetBundleHolder.Instance[type];
		}
		catch (KeyNotFoundException)
		{
			// that bundle is not downloaded (yet)
			return null;
		}
	}

	// the names are those of the assets in the bundles ("PortalAnim.prefab"); a resource is named without extension
	static string ResourcePath(string name)
	{
		string extension = Path.GetExtension(name);
		return extension.Length > 0 ? name.Substring(0, name.Length - extension.Length) : name;
	}
}
