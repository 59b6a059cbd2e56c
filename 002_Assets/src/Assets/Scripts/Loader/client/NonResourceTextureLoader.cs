/*
 * Lets scene objects hold sprite lists that other code finds by a string id instead of through
 * Resources. Each instance registers itself in a shared static list under its id in Awake and
 * removes itself in OnDestroy. GetLoaderByID returns the first registered loader whose id matches,
 * so with duplicate ids the earliest still alive wins. GetSpriteByName scans that loader's sprites
 * for an exact name match and returns null if none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NonResourceTextureLoader : MonoBehaviour
{
	/// <summary>
	/// Read once in Awake; changing it afterwards does not change the registered id.
	/// </summary>
	public string id = "id";
	public List<Sprite> sprites = new List<Sprite>();
	
	private Loader loader;
	private static List<Loader> loaders = new List<Loader>();
	
	private class Loader 
	{
		public string id;
		public NonResourceTextureLoader loader;
		
		public Loader(string id, NonResourceTextureLoader loader) 
		{
			this.id = id;
			this.loader = loader;
		}
	}
	
	void Awake()
	{
		loader = new Loader(id, this);
		loaders.Add( loader) ;
	}
	
	void OnDestroy()
	{
		loaders.Remove( loader);
	}
	
	public Sprite GetSpriteByName (string qname)
	{
		foreach (Sprite sprite in sprites) 
		{
			if (sprite.name == qname) 
			{
				return sprite;
			}
		}
		return null;
	}
	
	public static NonResourceTextureLoader GetLoaderByID (string id)
	{
		foreach (Loader loader in loaders)
		{
			if (loader.id.Equals (id))
			{
				return loader.loader;
			}
		}
		
		return null;
	}
}
