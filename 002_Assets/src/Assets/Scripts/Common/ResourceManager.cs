using Saga.Database.Entities;

/// <summary>
/// The asset bundles the game knows of (address, version and the assets in each), to find the bundle that holds an
/// asset (see SpriteManager.initializeLoader).
/// </summary>
public class ResourceManager
{
	private static ResourceManager instance;

	public static ResourceManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new ResourceManager();
			}
			return instance;
		}
	}

	public AssetBundleRefInfoList bundles = new AssetBundleRefInfoList();

	/// <summary>
	/// The bundle named so, or the one that holds an asset named so; null when none does.
	/// </summary>
	public AssetBundleRefInfo findAssetInfoByName(string name)
	{
		foreach (AssetBundleRefInfo info in bundles)
		{
			if (info.assetBundleFileName == name)
			{
				return info;
			}

			if (info.assetBundleInfo != null)
			{
				foreach (AssetInfo asset in info.assetBundleInfo.assets)
				{
					if (asset.name == name)
					{
						return info;
					}
				}
			}
		}

		return null;
	}
}
