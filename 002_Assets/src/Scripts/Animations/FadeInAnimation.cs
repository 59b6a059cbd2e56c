/*
 * Fades the sprite and mesh renderers of a hierarchy in, from transparent up to the alpha each had
 * when Start ran. Start fills two lists, renderers and originalAlphas, matched by index, either
 * from the inspector list or by walking the transform tree. Update then sets each alpha to its
 * original value times the smoothed progress. startAnimation, usually called through CreateOrAdd,
 * arms the fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class FadeInAnimation : MonoBehaviour {
	
	public float timeTotal = 0.5f;
	private float delta = 0.2f;
	private float timeElapsed;
	public bool autoRemove;
	private bool animating;
	public List<Renderer> renderers;
	private List<float> originalAlphas;
	
	// Use this for initialization
	void Start () {
		if (renderers != null && renderers.Count > 0) {
			originalAlphas = new List<float>();
			foreach (var renderer in renderers) {
				if (renderer is SpriteRenderer) {
					originalAlphas.Add((renderer as SpriteRenderer).color.a);
				}
				else if (renderer is MeshRenderer) {
					originalAlphas.Add((renderer as MeshRenderer).material.color.a);
				}
			}
		}
		else {
			renderers = new List<Renderer>();
			originalAlphas = new List<float>();
			parseRenderersAndAlphas(transform);
		}
	}
	
	/// <summary>
	/// Walks depth-first: it records this transform's renderer if it is a sprite or mesh renderer,
	/// then recurses into every child.
	/// </summary>
	void parseRenderersAndAlphas(Transform trs) {
		if (trs.GetComponent<Renderer>() is SpriteRenderer) {
			renderers.Add(trs.GetComponent<Renderer>());
			originalAlphas.Add((trs.GetComponent<Renderer>() as SpriteRenderer).color.a);
		}
		else if (trs.GetComponent<Renderer>() is MeshRenderer) {
			renderers.Add(trs.GetComponent<Renderer>());
			originalAlphas.Add((trs.GetComponent<Renderer>() as MeshRenderer).material.color.a);
		}
		foreach (Transform item in trs) {
			parseRenderersAndAlphas(item);
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		if (animating) {
			timeElapsed += Time.deltaTime;
			float result = Mathf.Clamp01(timeElapsed / timeTotal);
			result = Mathf.SmoothStep(0, 1, result);
			for (int i=0;i<renderers.Count;i++) {
				var renderer = renderers[i];
				// Relies on originalAlphas holding the same index as renderers.
				var alpha = originalAlphas[i];
				if (renderer is SpriteRenderer) {
					var sr = renderer as SpriteRenderer;
					sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha*result);
				}
				else if (renderer is MeshRenderer) {
					var mr = renderer as MeshRenderer;
					mr.material.color = new Color(mr.material.color.r, mr.material.color.g, mr.material.color.b, alpha*result);
				}
			}
			// The exact comparison works because Clamp01 returns exactly 1 once elapsed time
			// reaches the total, and SmoothStep maps 1 to 1.
			if (result == 1) {
				animating = false;
				timeElapsed = 0;
				// With autoRemove, only this component is destroyed; the renderers keep their
				// final alphas.
				if (autoRemove) {
					Destroy(this);
				}
			}
		} 
	}
	
	public void startAnimation(float time, bool remove = false) {
		timeElapsed = 0;
		timeTotal = time;
		autoRemove = remove;
		animating = true;
	}
	
	public static FadeInAnimation CreateOrAdd(GameObject go, float time, bool remove = false) {
		var fa = go.GetComponent<FadeInAnimation>();
		if (fa == null) {
			fa = go.AddComponent<FadeInAnimation>();
		}
		fa.startAnimation(time, remove);
		return fa;
	}
}
