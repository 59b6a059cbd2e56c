using System;

/// <summary>
/// Helpers over the kinds of assets (ResourcesLoaderType).
/// </summary>
public static class ResourcesLoaderTypeHelper
{
	/// <summary>
	/// Every kind of asset, in order: to reload all the asset bundles at once.
	/// </summary>
	public static ResourcesLoaderType[] Array()
	{
		return (ResourcesLoaderType[])Enum.GetValues(typeof(ResourcesLoaderType));
	}
}
