using UnityEngine;

/// <summary>
/// The skip button of a cutscene of the map's CutSceneHandler (GamePrefabs): a tap on it ends the cutscene, as the
/// prefab's button calls CutSceneHandler.OnCutSceneEnd in Unity.
/// </summary>
public class CutSceneSkip : MonoBehaviour
{
	void Awake()
	{
		GetComponent<tk2dUIItem>().OnClick += GetComponentInParent<CutSceneHandler>().OnCutSceneEnd;
	}
}
