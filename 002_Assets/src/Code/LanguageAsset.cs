using System.Collections.Generic;
using UnityEngine;
using Saga.Database.Entities;

/// <summary>
/// The language of the game: the table of string ids and their texts (Lang), read from the text asset "lang" of the
/// resources (a JSON list of {id, text}) the first time it is asked for.
/// </summary>
public class LanguageAsset
{
	public const string ResourceName = "lang";

	private static LanguageAsset instance;

	public static LanguageAsset Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new LanguageAsset();
				instance.load();
			}
			return instance;
		}
	}

	// the table (Lang.list)
	public StringIDList Strings
	{
		get { return Lang.list; }
	}

	private void load()
	{
		TextAsset asset = Resources.Load<TextAsset>(ResourceName);
		if (asset == null)
		{
			Debug.LogError("Language table '" + ResourceName + "' not found in the resources!");
			return;
		}

		Lang.Load(asset.text);
	}

	/// <summary>
	/// The string id of a text of the table; null when no id has that text.
	/// </summary>
	public string findId(string text)
	{
		int index = Strings.getStringValues().IndexOf(text);
		return index >= 0 ? Strings.getStringIDs()[index] : null;
	}

	/// <summary>
	/// The texts of every string id that starts with prefix (e.g. the hints, "txt_tip_").
	/// </summary>
	public List<string> findMatchingKeysValues(string prefix)
	{
		List<string> ids = Strings.getStringIDs();
		List<string> values = Strings.getStringValues();

		var matching = new List<string>();
		for (int i = 0; i < ids.Count; i++)
		{
			if (ids[i] != null && ids[i].StartsWith(prefix))
			{
				matching.Add(values[i]);
			}
		}
		return matching;
	}
}
