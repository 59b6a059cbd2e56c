using UnityEngine;
using TMPro;

// The label of a button whose text the screens set (already localized).
[RequireComponent(typeof(TextMeshPro))]
public class AELocalizedTextView : MonoBehaviour
{
	public string Text
	{
		get { return GetComponent<TextMeshPro>().text; }
		set { GetComponent<TextMeshPro>().text = value; }
	}
}
