/*
 * Animates a GameObject's local scale from a stored start scale to a target over a set time.
 * Update drives the animation each frame once startAnimation arms it. CreateOrAdd reuses or adds
 * the component, and it can destroy itself when done.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour {

	public float timeTotal = 0.5f;
	public Vector3 newScale;
	public bool autoRemove;

	private float timeElapsed;
	private bool animating;
	private Vector3 originalScale;
	// Use this for initialization
	void Start () {
		originalScale = this.transform.localScale;
	}

	void Update () {
		if (animating)
		{
			timeElapsed += Time.deltaTime;
			// Gives the fraction of the time used. For example, with timeTotal 0.5, after 0.25 s
			// percent is 0.5.
			var percent = Mathf.Clamp01(timeElapsed / timeTotal);
			this.transform.localScale = Vector3.Slerp(originalScale, newScale, percent);
			// The exact comparison holds because Clamp01 returns exactly 1 once timeElapsed
			// reaches timeTotal.
			if (percent == 1.0f)
			{
				animating = false;
				timeElapsed = 0;
				if (autoRemove) Destroy(this);
			}
		}
	}

	public void startAnimation(float time, Vector3 scale, bool remove = false)
	{
		timeElapsed = 0;
		timeTotal = time;
		newScale = scale;
		autoRemove = remove;
		animating = true;
	}

	static public ScaleAnimation CreateOrAdd(GameObject go, float time, Vector3 scale, bool remove = false)
	{
		var scaleAnimation = go.GetComponent<ScaleAnimation>();
		if (scaleAnimation == null)
		{
			scaleAnimation = go.AddComponent<ScaleAnimation>();
			// A reused component keeps the originalScale it captured first, so each new animation
			// starts from that scale rather than the current one.
			scaleAnimation.originalScale = scaleAnimation.transform.localScale;
		}
		scaleAnimation.startAnimation(time, scale, remove);
		return scaleAnimation;
	}
}
