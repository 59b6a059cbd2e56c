/*
 * Keeps a pool of six hidden copies of fogSample under this object. About every 1.5 to 2 seconds
 * it starts a coroutine on the next copy in turn. The coroutine raises that copy by a random
 * height while its alpha fades in and back out, then resets its position and hides it again.
 */
using UnityEngine;
using System.Collections;

public class ForestFogAnim : MonoBehaviour {

	public GameObject fogSample;

	private Transform[] sprites;
	private int index;
	private float step;
	private float repeat;
	private int count = 6;

	void Awake () {
		sprites = new Transform[count];
		for ( int i = 0; i < count; i++ ) {
			Transform t = (Instantiate (fogSample) as GameObject).transform;
			t.parent = this.transform;
			t.localPosition = fogSample.transform.localPosition;
			sprites[i] = t;
			t.gameObject.SetActive( false );
		}
	}

	void OnDestroy () {
		StopAllCoroutines ();
	}
	
	void Update () {
		step += Time.deltaTime;
		// step and repeat both start at 0, so the first Update starts a cloud at once.
		if ( step > repeat ) {
			step = 0;
			repeat = Random.Range( 1.5f, 2f );
			StartCoroutine( AnimateCloud() );
		}
	}

	IEnumerator AnimateCloud () {
		Transform t = sprites[index];
		tk2dSprite sprite = t.GetComponent<tk2dSprite>();

		Color c = sprite.color;
		Vector3 iniPos = t.localPosition;
		float y = iniPos.y;
		float toY = y + Random.Range (0.75f, 1.75f);
		float value = 0f;
		float speed = Random.Range (0.15f, 0.25f);

		// The index advances before the loop starts, so overlapping coroutines take different
		// copies. With count 6, index 5 wraps to 0.
		index = ++index % count;
		t.gameObject.SetActive( true );

		while ( value != 1f ) {
			value = Mathf.Clamp01( value + Time.deltaTime * speed );
			float Y = Mathf.SmoothStep( y, toY, value );
			// Alpha follows a sine over 0 to 180 degrees: 0 at the start, 1 at value 0.5 and 0
			// again at value 1.
			c.a = Mathf.Sin (value * 180f * Mathf.Deg2Rad);
			sprite.color = c;
			Vector3 pos = t.localPosition;
			pos.y = Y;
			t.localPosition = pos;
			yield return new WaitForEndOfFrame();
		}

		c.a = 0f;
		sprite.color = c;
		t.localPosition = iniPos;
		t.gameObject.SetActive( false );
	}
}
