/*
 * Fades an Image's alpha over unscaled time and registers each instance by its game object name so
 * other code can look it up with find. A start call sets the alpha range, duration, tag and
 * callbacks. Update then interpolates the alpha every frame, and stopFade fires the finished
 * callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class FadeScreenAnimation : MonoBehaviour {

	// Overlay fade instances by game object name
	public static Dictionary<string, FadeScreenAnimation> Instance = null;
	// Settings for fading
	[HideInInspector]public float timeTotal = 1.0f;
	[HideInInspector]public float timeElapsed = 0.0f;
	public float alphaFrom;
	public float alpha=1.0f;
	public float alphaTo=1.0f;
	public bool isFading = false;
	public Color baseColor;
	public Image image;
	private string fadeTag;

	public delegate void OverlayFadeCallback(string aTag);
	public event OverlayFadeCallback OnStarted;
	public event OverlayFadeCallback OnFinished;
	
	public static FadeScreenAnimation find(string key)
	{
		if (Instance == null || !Instance.ContainsKey(key)) return null;
		return Instance[key];
	}

    void Awake()
    {
		if (Instance == null)
        	Instance = new Dictionary<string, FadeScreenAnimation>();
		// A later object with the same name replaces the earlier one in the registry.
		Instance[gameObject.name] = this;
		gameObject.SetActive(true);
		if (image) image.color = baseColor;
    }
	
	void OnDestroy()
	{
		// Destroying any one instance drops the whole registry, so find returns null until another
		// Awake rebuilds it.
		Instance = null;
		OnStarted = null;
		OnFinished = null;
	}

	void Update()
	{
		if (isFading == false) return;
		// Unscaled time keeps the fade running even when Time.timeScale is 0.
		timeElapsed += Time.unscaledDeltaTime;
		// For example, with timeTotal 2, 0.5 seconds elapsed and a fade from 0 to 1, value is
		// 0.25, so alpha is 0.25.
		float value = Mathf.Clamp01(timeElapsed/timeTotal);
		alpha = Mathf.Lerp(alphaFrom, alphaTo, value);
		image.color = new Color(baseColor.r, baseColor.g, baseColor.b, alpha);
		if (value == 1.0f)
		{
			stopFade();
		}
	}
	
	public void stopFade()
	{
		callFinished();
		timeElapsed = 0f;
		isFading = false;
		// Fading to fully transparent hides the object, and startFadeTo turns it back on.
		if (alphaTo == 0)
			gameObject.SetActive(false);
	}
	
	public void startFadeFromTo(float nowValue, float newValue, float dt, OverlayFadeCallback started, OverlayFadeCallback finished, string aTag)
	{
		alphaFrom = nowValue;
		// Setting the colour first makes startFadeTo read nowValue as its starting alpha.
		image.color = new Color(baseColor.r, baseColor.g, baseColor.b, nowValue);
		startFadeTo(newValue, dt, started, finished, aTag);
	}

	public void startFadeTo(float newValue, float dt, OverlayFadeCallback started, OverlayFadeCallback finished, string aTag)
	{
		// A fade still running ends early and fires its finished callbacks with the old tag,
		// because the new tag is stored only after this.
		if (isFading) stopFade();
		gameObject.SetActive(true);
		fadeTag = aTag;
		if (started != null) OnStarted += started;
		if (finished != null) OnFinished += finished;
		alphaFrom = image.color.a;
		alphaTo = newValue;
		timeTotal = dt;
		timeElapsed = 0;
		isFading = true;		
		callStarted();
	}

	private void callStarted()
	{
		if (OnStarted != null)
			OnStarted(fadeTag);
	}

	private void callFinished()
	{
		if (OnFinished != null)
			OnFinished(fadeTag);
	}
}
