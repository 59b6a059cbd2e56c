using System.Globalization;
using UnityEngine;
using Saga.Database.Entities;

/// <summary>
/// Every text the game shows, by its string id, from the language table (Lang) that LanguageAsset reads.
/// An id the table lacks gives Lang's fallback text.
/// </summary>
public static class LocalLang
{
	// the table is read before the first text is asked for
	static LocalLang()
	{
		if (LanguageAsset.Instance.Strings.Count == 0)
		{
			Debug.LogWarning("The language table is empty!");
		}
	}

	public static string findTextWithStringId(string stringId)
	{
		return Lang.stringWithStringId(stringId);
	}

	public static string findTextWithStringId(string stringId, string fallbackValue)
	{
		return Lang.stringWithStringId(stringId, fallbackValue);
	}

	/// <summary>
	/// The texts of several ids (separated by ';') joined by delimiter.
	/// </summary>
	public static string findTextWithStringIdEx(string stringIds, string delimiter = " ")
	{
		return Lang.findTextWithStringIdEx(stringIds, delimiter);
	}

	/// <summary>
	/// The description of an action: the text of textId (or of the action's own description id when textId is empty),
	/// its {0} replaced by value, or by the power of the action when value is negative.
	/// </summary>
	public static string GetActionFormatedDescription(Action action, string textId, int value)
	{
		string text = findTextWithStringId(string.IsNullOrEmpty(textId) ? action.getDescriptionId() : textId);
		float power = value >= 0 ? value : Action.getPowerValueForAction(action);
		return text.Replace("{0}", power.ToString(CultureInfo.InvariantCulture));
	}
}
