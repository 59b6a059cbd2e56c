/*
 * Emits rising, fading fire puffs from a pool of 15 hidden copies of fireSample. Every 0.2–0.4 s,
 * Update starts a coroutine on the next pooled sprite in round-robin order. That sprite's alpha
 * follows sin(0…180°) while it slerps toward a random offset; it is then reset and hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireAnim : MonoBehaviour 
{
	public GameObject fireSample;
	private Transform[] sprites;
	private int count = 15;
	
	void Awake()
	{
		sprites = new Transform[count];
		for(int i = 0; i < count; ++i)
		{
			Transform t = (Instantiate(fireSample) as GameObject).transform;
			t.parent = transform;
			t.localPosition = fireSample.transform.localPosition;
			sprites[i] = t;
			t.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		// Stops the running puff coroutines so none touch sprites while the object is destroyed.
		StopAllCoroutines();
	}

	private int index;
	private float step;
	private float repeat; 

	void Update()
	{
		step += Time.deltaTime;
		// repeat starts at 0, so the first puff starts on the first frame.
		if(step > repeat)
		{
			step = 0f;
			repeat = Random.Range(0.2f, 0.4f);
			StartCoroutine(AnimateCloud());
		}
	}

	IEnumerator AnimateCloud()
	{
		Transform t = sprites[index];
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();
		Color c = sprite.color;
		Vector3 pos1 = t.localPosition;
		Vector3 pos2 = pos1 + new Vector3(AE.Utils.RandomSignValueBetween(0.25f, 0.45f), Random.Range(0.25f, 0.4f), pos1.z);
		float _step = 0f;
		// Speed 0.4–0.6 makes a puff last about 1.7–2.5 s. With puffs every 0.2 s at the fastest,
		// roughly 13 at most are live, within the 15 in the pool.
		float speed = Random.Range(0.4f, 0.6f);

		// The index advances before the loop so the next coroutine takes a different sprite.
		index = (index + 1) % count;
		t.gameObject.SetActive(true);

		while(_step != 1f)
		{
			// Clamp01 makes _step land exactly on 1, which ends the loop; the alpha goes 0 → 1 at
			// the midpoint → 0.
			_step = Mathf.Clamp01(_step + (Time.deltaTime * speed));
			c.a = Mathf.Sin(_step * 180f * Mathf.Deg2Rad);
			sprite.color = c;
			t.localPosition = Vector3.Slerp(pos1, pos2, _step);
			yield return new WaitForEndOfFrame();
		}
		c.a = 0f;
		sprite.color = c;
		t.localPosition = pos1;
		t.gameObject.SetActive(false);
	}
}
