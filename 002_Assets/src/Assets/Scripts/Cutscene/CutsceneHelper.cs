using UnityEngine;

/// <summary>
/// On the root of a cutscene prefab (Resources "cutscene1/cutscene1", ...): the string id of the text told over it
/// (see SceneCutscene and CutsceneText).
/// </summary>
public class CutsceneHelper : MonoBehaviour
{
	public string textStringId;
}
