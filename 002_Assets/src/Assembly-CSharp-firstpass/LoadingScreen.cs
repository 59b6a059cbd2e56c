using UnityEngine;
using System.Collections;

/// <summary>
/// The loading screen of the map scene: a full screen cover while a screen or a battle is being made (FullScreen),
/// and a smaller sign while the game waits for the server (Connecting). A part appears and goes at once, or fades
/// in and out over fadeTime (TransitionMode.Fade); once gone its object is inactive.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	public enum Mode
	{
		None,
		FullScreen,
		Connecting,
	}

	public enum TransitionMode
	{
		None,
		Fade,
	}

	public GameObject parent_fullscreen;
	public GameObject parent_connecting;

	public float fadeTime = 0.5f;

	private static LoadingScreen instance;

	private Coroutine fadeFullscreen;
	private Coroutine fadeConnecting;

	public static LoadingScreen Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("LoadingScreen");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<LoadingScreen>();
			}
			return instance;
		}
	}

	void Awake()
	{
		instance = this;

		if (parent_fullscreen == null)
			parent_fullscreen = makePart("fullscreen");
		if (parent_connecting == null)
			parent_connecting = makePart("connecting");
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	GameObject makePart(string partName)
	{
		GameObject part = new GameObject(partName);
		part.transform.SetParent(transform, false);
		part.AddComponent<CanvasGroup>().alpha = 0f;
		part.SetActive(false);
		return part;
	}

	public void Show(Mode mode, TransitionMode transition)
	{
		if (mode == Mode.FullScreen)
			fadeFullscreen = change(parent_fullscreen, fadeFullscreen, true, transition);
		else if (mode == Mode.Connecting)
			fadeConnecting = change(parent_connecting, fadeConnecting, true, transition);
	}

	/// <summary>
	/// Hides the part of mode; every part when mode is None.
	/// </summary>
	public void Hide(Mode mode = Mode.None, TransitionMode transition = TransitionMode.None)
	{
		if (mode == Mode.FullScreen || mode == Mode.None)
			fadeFullscreen = change(parent_fullscreen, fadeFullscreen, false, transition);
		if (mode == Mode.Connecting || mode == Mode.None)
			fadeConnecting = change(parent_connecting, fadeConnecting, false, transition);
	}

	Coroutine change(GameObject part, Coroutine fading, bool visible, TransitionMode transition)
	{
		if (fading != null)
			StopCoroutine(fading);

		CanvasGroup group = part.GetComponent<CanvasGroup>();

		if (transition == TransitionMode.Fade && (visible || part.activeSelf))
		{
			part.SetActive(true);
			return StartCoroutine(fade(part, group, visible ? 1f : 0f));
		}

		if (group != null)
			group.alpha = visible ? 1f : 0f;
		part.SetActive(visible);
		return null;
	}

	IEnumerator fade(GameObject part, CanvasGroup group, float target)
	{
		if (group != null)
		{
			while (group.alpha != target)
			{
				float step = Time.unscaledDeltaTime / fadeTime;
				group.alpha = target > group.alpha ? Mathf.Min(target, group.alpha + step) : Mathf.Max(target, group.alpha - step);
				yield return null;
			}
		}

		if (target == 0f)
			part.SetActive(false);
	}
}
