using UnityEngine;

/// <summary>
/// The cutscenes of the map scene (the first ones of the tutorial, and those after the battles with the Lich and
/// Graoron): one object per cutscene below the handler, CutScene1 first. Show plays one; when it ends
/// (OnCutSceneEnd: its skip button or the end of its animation) it is hidden and delOnFinished is called.
/// The handler is a loadable prefab (ResourcesLoaderType.LoadablePrefabs), made the first time it is asked for.
/// </summary>
public class CutSceneHandler : MonoBehaviour
{
	public enum Mode
	{
		None,
		CutScene1,
		CutScene2,
		CutScene3,
		CutScene4,
		CutScene5,
	}

	public GameObject[] cutscenes;

	public AE.voidEmpty delOnFinished;

	private Mode current = Mode.None;

	static CutSceneHandler instance = null;

	public static CutSceneHandler Instance
	{
		get
		{
			if (instance == null)
			{
				instance = Instantiate(ResourcesLoader.Load<GameObject>("CutSceneHandler.prefab", ResourcesLoaderType.LoadablePrefabs)).GetComponent<CutSceneHandler>();
				instance.transform.parent = CameraManager.self.overAll.transform;
				instance.transform.localPosition = Vector3.zero;
			}
			return instance;
		}
	}

	public static void Destroy()
	{
		if (instance != null)
		{
			GameObject.Destroy(instance.gameObject);
			instance = null;
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void Show(Mode mode)
	{
		current = mode;
		for (int i = 0; i < cutscenes.Length; i++)
		{
			cutscenes[i].SetActive(i == (int)mode - 1);
		}
	}

	/// <summary>
	/// The cutscene shown has ended.
	/// </summary>
	public void OnCutSceneEnd()
	{
		if (current == Mode.None)
			return;

		cutscenes[(int)current - 1].SetActive(false);
		current = Mode.None;

		if (delOnFinished != null)
			delOnFinished();
	}
}
