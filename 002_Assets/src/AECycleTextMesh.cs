/*
 * Keeps a pool of labels cloned from sample and shows each new text on the next one in turn. The
 * label moves from its local origin to destination over animTime, fades in over the first fifth
 * and out over the last fifth, then is deactivated. When texts arrive faster than the labels
 * finish, a label still in flight is reused. pregenerateCount must be at least 1, since sample
 * fills slot 0.
 */
using UnityEngine;
using TMPro;

public class AECycleTextMesh : MonoBehaviour {

	public int pregenerateCount = 3;
	public TextMeshPro sample;
	public Vector2 destination;
	public float animTime = 1f;

	int index = 0;
	TextMeshPro[] lbs;
	Color c1,c2;

	void Awake() {
		c1 = sample.color;
		// c1 becomes the transparent copy and c2 keeps the sample's own opacity.
		c2 = c1; c1.a = 0;
		sample.color = c1;
		lbs = new TextMeshPro[pregenerateCount];
		lbs[0] = sample;
		for( int i = 1; i < pregenerateCount; i++ ) {
			TextMeshPro g = Instantiate(sample);
			g.transform.parent = transform;
			lbs[i] = g;
		}
		foreach( var lb in lbs ) {
			lb.gameObject.SetActive(false);
		}
	}

	public void ShowText(string text) {
		TextMeshPro lb = lbs[index];
		lb.text = text;
		lb.gameObject.SetActive(true);
		lb.transform.localPosition = Vector3.zero;
		AE.Tween.Create(lb.transform,AE.TweenParam.Position,animTime)
			.RangeEnd(destination)
			.LerpMode(AE.TweenMode.Smooth)
			.Start();
		AE.Tween.Create(lb.transform,AE.TweenParam.TextMeshProColor,animTime*.2f)
			.Range(c1,c2)
			.LerpMode(AE.TweenMode.Smooth)
			.Start();
		AE.Tween.Create(lb.transform,AE.TweenParam.TextMeshProColor,animTime*.2f)
			.Range(c2,c1)
			.LerpMode(AE.TweenMode.Smooth)
			.Delayed(animTime*.8f)
			.Start();
      	AE.TweenEngine.Instance.InvokeDelayed((AE.boolDel)(() => {
	      lb.gameObject.SetActive(false);
      	return false;
      }),animTime);
		// Wraps back to 0, so with 3 labels the order is 0, 1, 2, 0.
		index = (index + 1 ) % lbs.Length;
	}
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.TransformPoint(Vector3.zero),transform.TransformPoint(destination));
	}
}
