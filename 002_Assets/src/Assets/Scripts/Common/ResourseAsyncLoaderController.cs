using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the resources a scene needs before it is shown: the ResourseAsyncLoader objects below this one. The listeners
/// (the scene, see BattleScene) hear when the loading starts, how far it is, and when every resource is there.
/// </summary>
public class ResourseAsyncLoaderController : MonoBehaviour
{
	private List<IResourceAsyncLoaderListener> listeners = new List<IResourceAsyncLoaderListener>();

	private int total;
	private int loaded;

	public void registerListener(IResourceAsyncLoaderListener listener)
	{
		if (!listeners.Contains(listener))
		{
			listeners.Add(listener);
		}
	}

	public void StartLoad()
	{
		var loaders = new List<ResourseAsyncLoader>();
		foreach (ResourseAsyncLoader loader in GetComponentsInChildren<ResourseAsyncLoader>(true))
		{
			if (loader.gameObject != gameObject)
			{
				loaders.Add(loader);
			}
		}

		total = loaders.Count;
		loaded = 0;

		foreach (IResourceAsyncLoaderListener listener in listeners.ToArray())
		{
			listener.OnStarted();
		}

		if (total == 0)
		{
			callFinished();
			return;
		}

		foreach (ResourseAsyncLoader loader in loaders)
		{
			loader.StartWithCallback(OnLoaderFinished);
		}
	}

	private void OnLoaderFinished(Object asset, GameObject spawnedObject)
	{
		loaded++;

		float ratio = (float)loaded / total;
		foreach (IResourceAsyncLoaderListener listener in listeners.ToArray())
		{
			listener.OnProgressChanged(ratio);
		}

		if (loaded == total)
		{
			callFinished();
		}
	}

	private void callFinished()
	{
		foreach (IResourceAsyncLoaderListener listener in listeners.ToArray())
		{
			listener.OnFinished();
		}
	}
}
