using System;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The player's preferences on this device, kept in PlayerPrefs under the name of their key (UserPrefsKey).
/// Every value is kept as text, so that the whole set can go to the server as it is (Serialize, sent with UserPrefsSync).
/// A key that was never set reads as an empty text, 0 or false.
/// </summary>
public static class UserPrefs
{
	public static bool HasKey(UserPrefsKey key)
	{
		return PlayerPrefs.HasKey(key.ToString());
	}

	public static void RemoveKey(UserPrefsKey key)
	{
		PlayerPrefs.DeleteKey(key.ToString());
	}

	public static string GetStringByKey(UserPrefsKey key)
	{
		return PlayerPrefs.GetString(key.ToString(), string.Empty);
	}

	public static void SetStringWithKey(UserPrefsKey key, string value)
	{
		PlayerPrefs.SetString(key.ToString(), value);
	}

	public static int GetIntByKey(UserPrefsKey key)
	{
		int value;
		int.TryParse(GetStringByKey(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static void SetIntWithKey(UserPrefsKey key, int value)
	{
		SetStringWithKey(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static long GetLongByKey(UserPrefsKey key)
	{
		long value;
		long.TryParse(GetStringByKey(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static void SetLongWithKey(UserPrefsKey key, long value)
	{
		SetStringWithKey(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static bool GetBoolWithKey(UserPrefsKey key)
	{
		return GetIntByKey(key) != 0;
	}

	public static void SetBoolWithKey(UserPrefsKey key, bool value)
	{
		SetIntWithKey(key, value ? 1 : 0);
	}

	/// <summary>
	/// The preferences that are set, as a JSON object of key name and text.
	/// </summary>
	public static string Serialize()
	{
		JSONClass json = new JSONClass();
		foreach (UserPrefsKey key in Enum.GetValues(typeof(UserPrefsKey)))
		{
			if (HasKey(key))
			{
				json[key.ToString()] = GetStringByKey(key);
			}
		}
		return json.ToString();
	}

	/// <summary>
	/// Back to a device where no preference was set (another player logs in); save writes that at once.
	/// </summary>
	public static void rewind(bool save)
	{
		foreach (UserPrefsKey key in Enum.GetValues(typeof(UserPrefsKey)))
		{
			RemoveKey(key);
		}

		if (save)
		{
			PlayerPrefs.Save();
		}
	}
}
