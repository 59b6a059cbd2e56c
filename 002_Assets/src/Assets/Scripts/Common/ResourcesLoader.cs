using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads an asset of the game by name and kind: from the asset bundle of that kind once it is downloaded
/// (AssetBundleHolder), else from the resources inside the build (on Android the expansion file, see SceneInit).
/// </summary>
public static class ResourcesLoader
{
	public static T Load<T>(string name, ResourcesLoaderType type) where T : Object
	{
		AssetBundleHolder.AssetBundleHandler bundle = BundleOf(type);
		if (bundle != null)
		{
			return bundle.Load<T>(name);
		}

		return Resources.Load<T>(ResourcePath(name));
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
