using UnityEngine;
using System.Collections;

// A health (or experience) bar: the fill is scaled along x to the amount, at once or animated.
public class HPBarHandler : MonoBehaviour {

	public Transform fill;

	float ammount;

	// 0 (empty) to 1 (full)
	public float Ammount
	{
		get { return ammount; }
		set
		{
			ammount = Mathf.Clamp01(value);
			Vector3 s = fill.localScale;
			fill.localScale = new Vector3(ammount, s.y, s.z);
		}
	}

	public void AnimateProgress(float to, float time = 0.75f)
	{
		StopAllCoroutines();
		if (time <= 0 || !gameObject.activeInHierarchy) {
			Ammount = to;
			return;
		}
		StartCoroutine(animate(Ammount, to, time));
	}

	IEnumerator animate(float from, float to, float time)
	{
		float t = 0;
		while (t < time) {
			t = Mathf.Min(t + Time.deltaTime, time);
			Ammount = Mathf.SmoothStep(from, to, t / time);
			yield return null;
		}
	}
}
