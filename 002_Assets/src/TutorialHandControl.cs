/*
 * Loads one hand pointer from the Resources prefab tutorial_hand on first use of Instance and
 * clears it in Destroy. PointAt restarts coPoint, which places the hand two units below the
 * target, slides it up while fading it in, then loops a tap animation. The loop runs until Hide
 * stops the coroutine and fades the hand out.
 */
using UnityEngine;
using System.Collections;

public class TutorialHandControl : MonoBehaviour {

	public SpriteRenderer  hand;
	public Sprite hand_normal;
	public Sprite hand_tap;

	Vector3 pos;
	bool hideOnTouch = false;

	IEnumerator coPoint( float delay = 0 ) {
		if( delay > 0 ) {
			yield return new WaitForSeconds(delay);
		}
		// Set pos & fly up 
		transform.position = pos + (Vector3.down*2);
		AE.Tween.Create(transform,AE.TweenParam.Position,.5f)
			.RangeEnd(transform.localPosition + (Vector3.up*2))
			.Start();
		AE.Utils.FadeRecursive(transform,false,0,0);
		AE.Utils.FadeRecursive(transform,true,.5f,0);
		yield return new WaitForSeconds(.5f);
		while( true ) { // poking finger animation
			// Nine frames of 0.25 seconds alternate, starting and ending on hand_normal, five
			// normal and four tap, then the hand rests for 1.5 seconds.
			for( int i = 0; i < 9; i++ ) {
				hand.sprite = i%2==0?hand_normal:hand_tap;
				yield return new WaitForSeconds(.25f);
			}
			yield return new WaitForSeconds(1.5f);
		}
	}
	void Awake() {
		AE.Utils.FadeRecursive(transform,false,0,0);
	}
	void OnDestroy() {
		// Clears the static instance when the object goes away, so the next Instance call loads a
		// new one.
		Destroy();
	}
	public static TutorialHandControl Instance {
		get {
			if( instance == null ) {
				instance = Instantiate(Resources.Load<TutorialHandControl>("tutorial_hand") as TutorialHandControl);
			}
			return instance;
		}
	}
	public static void Destroy() {
		if( instance != null ) {
			Destroy(instance.gameObject);
			instance = null;
		}
	}
	static TutorialHandControl instance;

	void Update() {
		// With hideOnTouch set, the next mouse press hides the hand once.
		if( hideOnTouch && Input.GetMouseButtonDown(0) ) {
			hideOnTouch = false;
			Hide();
		}
	}

	public void PointAt(Vector3 wpos,float delay = 0,bool hideOnTouch = false) {
		pos = wpos;
		this.hideOnTouch = hideOnTouch;
		AE.Utils.print("Hand point at TutStep : "+TutorialManager.Instance.CurrentStep);
		// The hand is drawn at 0.4 scale during State_06_06 and at full size otherwise.
		transform.localScale = Vector3.one* (TutorialManager.Instance.CurrentStep==TutorialStep.State_06_06?.4f:1);
		// Stopping by name works because coPoint is started by name; a coroutine started from an
		// IEnumerator could not be stopped this way.
		StopCoroutine("coPoint");
		StartCoroutine("coPoint",delay);
	}
	public void Hide() {
		StopCoroutine("coPoint");
		AE.Utils.FadeRecursive(transform,false,.25f,0);
	}
}
