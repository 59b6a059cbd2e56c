using UnityEngine;
using System.Collections;

/// <summary>
/// A cover over the whole screen: Splash fades it in, calls OnSplashFull while the screen is covered (the scene changes
/// what is under it then) and fades it out again.
/// </summary>
public class SplashOverlay : MonoBehaviour
{
	public static SplashOverlay self = null;

	public CanvasGroup canvasGroup;

	public event AE.voidEmpty OnSplashFull;

	void Awake()
	{
		self = this;

		if (canvasGroup == null)
			canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
			canvasGroup = gameObject.AddComponent<CanvasGroup>();

		canvasGroup.alpha = 0f;
		canvasGroup.blocksRaycasts = false;
	}

	void OnDestroy()
	{
		if (self == this)
			self = null;
	}

	/// <summary>
	/// Fades in over time, covers, and fades out over time.
	/// </summary>
	public void Splash(float time)
	{
		StopAllCoroutines();
		StartCoroutine(coSplash(time));
	}

	IEnumerator coSplash(float time)
	{
		canvasGroup.blocksRaycasts = true;

		while (canvasGroup.alpha < 1f)
		{
			canvasGroup.alpha = Mathf.Min(1f, canvasGroup.alpha + Time.unscaledDeltaTime / time);
			yield return null;
		}

		if (OnSplashFull != null)
			OnSplashFull();

		while (canvasGroup.alpha > 0f)
		{
			canvasGroup.alpha = Mathf.Max(0f, canvasGroup.alpha - Time.unscaledDeltaTime / time);
			yield return null;
		}

		canvasGroup.blocksRaycasts = false;
	}
}
