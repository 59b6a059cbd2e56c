/*
 * Fades every renderer under a game object, or only those listed in the inspector, between zero
 * and the alpha it had when Start ran. Start records each renderer's alpha in a dictionary. While
 * a fade runs, Update scales those stored alphas by a smoothed progress from 0 to 1.
 * startAnimation or CreateOrAdd arms a fade. Alphas are captured only once, so every later fade on
 * the same component returns to those first values.
 */
using UnityEngine;
using System.Collections.Generic;

public class FadeAnimation : MonoBehaviour {
	
	public float timeTotal = 0.5f;
	private float timeElapsed;
	public bool fadeIn = true;
	public bool autoRemove;
	private bool animating;
	public List<Renderer> renderers;
	/// <summary>
	/// Holds the starting alpha for each renderer. Update drives only these entries, so this set,
	/// not the renderers list, decides what fades.
	/// </summary>
	public Dictionary<Renderer, float> alphas = new Dictionary<Renderer, float>();
	
	public void setAlpha(Renderer renderer, float alpha) {
		
		if (renderer is SpriteRenderer) {
			var sr = renderer as SpriteRenderer;
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		}
		else if (renderer.GetComponent<TextMesh>()) {
			var sr = renderer.GetComponent<TextMesh>();
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		}
		else if (renderer is MeshRenderer) {
			var mr = renderer as MeshRenderer;
			mr.material.color = new Color(mr.material.color.r, mr.material.color.g, mr.material.color.b, alpha);
		}
	}
	
	public float getAlpha(Renderer renderer) {
		if (renderer is SpriteRenderer) {
			var sr = renderer as SpriteRenderer;
			return sr.color.a;
		}
		else if (renderer.GetComponent<TextMesh>()) {
			var sr = renderer.GetComponent<TextMesh>();
			return sr.color.a;
		}
		else if (renderer is MeshRenderer) {
			var mr = renderer as MeshRenderer;
			return mr.material.color.a;
		}
		// Other renderer types read as 0, and setAlpha leaves them unchanged.
		return 0;
	}
	
	// Use this for initialization
	void Start () {
		if (renderers != null && renderers.Count > 0) {
			foreach (var renderer in renderers) {
				alphas[renderer] = getAlpha(renderer);
			}
		}
		else {
			renderers = new List<Renderer>();
			parseRenderersAndAlphas(transform);
		}
	}
	
	void parseRenderersAndAlphas(Transform trs) {
		
		if (trs.GetComponent<Renderer>() != null) {
			alphas[trs.GetComponent<Renderer>()] = getAlpha(trs.GetComponent<Renderer>());
			
		}
		foreach (Transform item in trs) {
			parseRenderersAndAlphas(item);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if (animating) {
			timeElapsed += Time.deltaTime;
			// Example: 0.25 s of 0.5 s gives 0.5, and SmoothStep keeps it at 0.5. At 0.125 s, 0.25
			// becomes 0.156, so the fade eases in and out.
			float result = Mathf.Clamp01(timeElapsed / timeTotal);
			result = Mathf.SmoothStep(0, 1, result);
			if (!fadeIn) {
				result = 1-result;
			}
			foreach (KeyValuePair<Renderer, float> kvp in alphas) {
				setAlpha(kvp.Key, kvp.Value*result);			
			}
			if (timeElapsed >= timeTotal) {
				animating = false;
				timeElapsed = 0;
				if (autoRemove) {
					Destroy(this);
				}
			}
		} 
	}
	
	public void startAnimation(bool aFadeIn, float time, bool remove = false) {
		fadeIn = aFadeIn;
		timeElapsed = 0;
		timeTotal = time;
		autoRemove = remove;
		animating = true;
	}
	
	public static FadeAnimation CreateOrAdd(GameObject go, bool fadeIn, float time, bool remove = false) {
		var fa = go.GetComponent<FadeAnimation>();
		if (fa == null) {
			fa = go.AddComponent<FadeAnimation>();
		}
		fa.startAnimation(fadeIn, time, remove);
		return fa;
	}
	
}
