using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads one asset bundle by its address and version (from the cache when it is there), on the object it is
/// put on; then calls back with the bundle or with the error, and that object goes.
/// </summary>
public class AssetBundleHandler : MonoBehaviour
{
	public static void Load(GameObject go, string url, int version, Action<AssetBundle> onLoaded, Action<string> onError)
	{
		var handler = go.AddComponent<AssetBundleHandler>();
		handler.StartCoroutine(handler.download(url, version, onLoaded, onError));
	}

	IEnumerator download(string url, int version, Action<AssetBundle> onLoaded, Action<string> onError)
	{
		WWW www = WWW.LoadFromCacheOrDownload(url, version);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			onLoaded(www.assetBundle);
		}
		else
		{
			onError(string.Format("Asset bundle '{0}' [{1}]: {2}", url, version, www.error));
		}

		www.Dispose();
		Destroy(gameObject);
	}
}
