/*
 * Pooled tween that moves a transform's local position, scale or rotation, a tk2d sprite's scale,
 * or the color of one of several renderer or text components between two values. Create takes an
 * instance from the pool or constructs one, resets it and caches the target's components; the
 * fluent setters configure it, and Start registers it with TweenEngine, which calls _Step every
 * frame. When a run ends or the target is destroyed, Stop clears the instance and pools it, so a
 * later Create may hand the same object out again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AE {
public class Tween:BaseTween {

	/// <summary>
	/// Instances waiting for reuse; Stop appends to this list and Create takes from its front.
	/// </summary>
	static List<Tween> animsPool = new List<Tween>();
	/// <summary>
	/// Every instance ever constructed, pooled or not; GetAnimationByID searches this list.
	/// </summary>
	static List<Tween> animsAll = new List<Tween>();

	public Transform transform {get; private set;}

	tk2dBaseSprite sprite1;
	SpriteRenderer sprite2;
	TextMesh sprite3;
	tk2dTextMesh sprite4;
	TMPro.TextMeshPro sprite5;
	UnityEngine.UI.Graphic sprite6;

	animVoidAnimationDelegate delOnStart;
	animVoidAnimationDelegate delOnFinish;
	animVoidAnimationStepDelegate delOnStep;

	TweenParam animParam;
	string id = string.Empty;
	float timeScale = 1.0f;

	float delay;
	float time, timeStep, step;

	int _richedEndCount = 0;

	Vector3 v1 = Vector3.zero;
	Vector3 v2 = Vector3.zero;

	Color c1 = Color.white;
	Color c2 = Color.black;

	public static Tween Create( Transform transform, TweenParam animParam, float time) {

		if (transform == null)
			return null;

		Tween newTweenAnim;

		if (animsPool.Count != 0) {
			newTweenAnim = animsPool [0];
			animsPool.RemoveAt (0);
		} else {
			newTweenAnim = new Tween ();
		}

		newTweenAnim.transform = transform;
		newTweenAnim.animParam = animParam;
		// A zero duration becomes 0.001, so the division in _Step has a nonzero divisor and the
		// tween ends on its first step.
		newTweenAnim.time = time == 0 ? 0.001f : time;
		newTweenAnim.timeStep = 0.0f;
		newTweenAnim.timeScale = 1.0f;
		newTweenAnim.step = 0;
		newTweenAnim.delay = 0;
		newTweenAnim.isPlaying = false;
		newTweenAnim.animMode = TweenMode.Linear;
		newTweenAnim.animWrapMode = TweenWrapMode.OneWay;

		// Any of these lookups may come back null; _Step uses only the one that matches animParam.
		newTweenAnim.sprite1 = transform.GetComponent<tk2dBaseSprite>();
		newTweenAnim.sprite2 = transform.GetComponent<Renderer>() as SpriteRenderer;
		newTweenAnim.sprite3 = transform.GetComponent<TextMesh>();
		newTweenAnim.sprite4 = transform.GetComponent<tk2dTextMesh>();
		newTweenAnim.sprite5 = transform.GetComponent<TMPro.TextMeshPro>();
		newTweenAnim.sprite6 = transform.GetComponent<UnityEngine.UI.Graphic>();

		newTweenAnim.delOnStart = null;
		newTweenAnim.delOnStep = null;
		newTweenAnim.delOnFinish = null;

		newTweenAnim.id = string.Empty;

		newTweenAnim.v1 = Vector3.zero;
		newTweenAnim.v2 = Vector3.zero;

		newTweenAnim.c1 = Color.white;
		newTweenAnim.c2 = Color.white;

		newTweenAnim._richedEndCount = 0;

		return newTweenAnim;
	}

	public static void Clear() {
		animsAll.Clear ();
		animsPool.Clear();
	}

	public static Tween GetAnimationByID(string id) {
		foreach (Tween anim in animsAll) {
			if(anim.id == id)
				return anim;
		}

		return null;
	}

	Tween() {
		animsAll.Add(this);
	}

	public float TimeScale{
		get{ return timeScale; }
		set {
			// Negative values are made positive. Zero marks the tween as not playing, so _Step
			// returns early. Any nonzero value marks it as playing without registering it with the
			// engine; only Start registers, and only while the tween is not playing.
			timeScale = Mathf.Abs(value);
			isPlaying = timeScale == 0 ? false : true;
		}
	}

	public float Progress { get { return step; } }

	public Tween SetID(string id) {
		this.id = id;
		return this;
	}

	public Tween Range(Vector3 v1, Vector3 v2) {
		this.v1 = v1;
		this.v2 = v2;
		return this;
	}

	public Tween Range(Color c1, Color c2) {
		this.c1 = c1;
		this.c2 = c2;
		return this;
	}

	public Tween RangeEnd(Vector3 v2) {
		// Reads the start value from the target as it is now, so it relies on the transform and
		// components that Create cached.
		this.v1 = GetAnimIniVectorValue();
		this.v2 = v2;
		return this;
	}

	public Tween RangeEnd(Color c2) {
		this.c1 = GetAnimIniColorValue();
		this.c2 = c2;
		return this;
	}

	public Tween LerpMode(TweenMode animMode) {
		this.animMode = animMode;
		return this;
	}

	public Tween WrapMode( TweenWrapMode animWrapMode) {
		this.animWrapMode = animWrapMode;
		if (animWrapMode == TweenWrapMode.PingPong || animWrapMode == TweenWrapMode.PingPongOnce) {
			// Each leg then takes half the given time, so a 2-second ping-pong goes there in 1
			// second and back in 1; calling this twice halves the time twice.
			this.time *= 0.5f;
		}
		return this;
	}

	public Tween Delayed(float delay) {
		if( !float.IsNaN(delay)) this.delay = delay;
		return this;
	}

	public Tween IniProgress( float progress ) {
		// Works from the current time, so call it after WrapMode: time 2 and progress 0.5 give
		// timeStep 1.
		this.timeStep = Mathf.Clamp01( progress ) * this.time;
		return this;
	}

	public Tween SetOnStart(animVoidAnimationDelegate del) {
		// Handlers combine, so repeated calls add more of them; the matching Unset method removes
		// one.
		delOnStart += del;
		return this;
	}

	public Tween SetOnFinish(animVoidAnimationDelegate del) {
		delOnFinish += del;
		return this;
	}

	public Tween SetOnStep(animVoidAnimationStepDelegate del) {
		delOnStep += del;
		return this;
	}

	public Tween UnsetOnStart(animVoidAnimationDelegate del) {
		delOnStart -= del;
		return this;
	}

	public Tween UnsetOnFinish(animVoidAnimationDelegate del) {
		delOnFinish -= del;
		return this;
	}

	public Tween UnsetOnStep(animVoidAnimationStepDelegate del) {
		delOnStep -= del;
		return this;
	}

	public	void Start() {
		if (!isPlaying) {
			isPlaying = true;
			// Registration is queued: the engine adds the tween after its current step pass, so
			// the tween is first stepped in the following LateUpdate.
			TweenEngine.Instance.AddAnimation (this);
		}
	}

	public override void Stop () {

		// A pooled tween is already stopped; returning here keeps the pool free of duplicates.
		if (animsPool.Contains(this) ) {
			return;
		}

		base.Stop ();

		transform = null;

		sprite1 = null;
		sprite2 = null;
		sprite3 = null;
		sprite4 = null;
		sprite5 = null;
		sprite6 = null;

		delOnStart = null;
		delOnFinish = null;
		delOnStep = null;

		isPlaying = false;
		id = string.Empty;

		// The engine only queues the removal, so Stop can run from inside _Step while the engine
		// is iterating its list.
		TweenEngine.Instance.RemoveAnimation (this);

		animsPool.Add(this);
	}

	public override void _Step(float deltaTime) {

		if (!isPlaying)
			return;
	
		deltaTime *= timeScale;

		if (delay != 0) {
			delay -= deltaTime;
			// Overshoot carries into this frame: delay 0.1 and a scaled delta of 0.25 leave 0.15
			// of progress time.
			if(delay < 0 ) {
				deltaTime = -delay;
				delay = 0;
			}
			if(delay != 0) return;
		}

		// Fires whenever timeStep is 0, including each restart in Loop and ping-pong modes; a
		// nonzero IniProgress skips it on the first run.
		if (timeStep == 0 && delOnStart != null)
			delOnStart (this);

		timeStep = Mathf.Clamp (timeStep + deltaTime, 0, time);
		step = timeStep / time;

		// Unity's null comparison is true for a destroyed transform, so a destroyed target stops
		// the tween.
		if (this.transform == null) {
			Stop ();
			return;
		}

		switch (animParam) {

		case TweenParam.Position:
			transform.localPosition = Mathg.Lerp (v1, v2, this.tween (step));
			break;
		case TweenParam.Scale:
			transform.localScale = Mathg.Lerp (v1, v2, this.tween (step));
			break;
		case TweenParam.Rotation:
			transform.localEulerAngles = Mathg.Lerp (v1, v2, this.tween (step));
			break;

		case TweenParam.tk2dSpriteScale:
			this.sprite1.scale = Mathg.Lerp (v1, v2, this.tween (step));
			break;

		case TweenParam.SpriteRendererColor:
			this.sprite2.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		case TweenParam.tk2dSpriteColor:
			this.sprite1.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		case TweenParam.TextMeshColor:
			this.sprite3.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		case TweenParam.tk2dTextMeshColor:
			this.sprite4.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		case TweenParam.TextMeshProColor:
			this.sprite5.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		case TweenParam.GraphicColor:
			this.sprite6.color = Color.Lerp (this.c1, this.c2, this.tween (step));
			break;

		default:
			break;
		}

		if (delOnStep != null)
			delOnStep (this, step);

		if (step == 1) {
			if (delOnFinish != null)
				delOnFinish (this);

			_richedEndCount ++;

			switch (animWrapMode) {

			case TweenWrapMode.OneWay:
				Stop ();
				break;

			case TweenWrapMode.Loop:
				step = 0.0f;
				timeStep = 0.0f;
				break;

			case TweenWrapMode.PingPong:
			case TweenWrapMode.PingPongOnce:

				if (animWrapMode == TweenWrapMode.PingPongOnce && _richedEndCount == 2) {
					Stop ();
					break;
				}

				step = 0.0f;
				timeStep = 0.0f;
				// Swapping both pairs makes the next leg run from the old end back to the old
				// start.
				Vector3 auxV = this.v1;
				this.v1 = this.v2;
				this.v2 = auxV;

				Color color = this.c1;
				this.c1 = this.c2;
				this.c2 = color;
				break;

			default:
				break;
			}
		}
	}

	private Vector3 GetAnimIniVectorValue() {
		switch (this.animParam) {
		case TweenParam.Position:
			return this.transform.localPosition;
		case TweenParam.Scale:
			return transform.localScale;
		case TweenParam.Rotation:
			return transform.localEulerAngles;
		case TweenParam.tk2dSpriteScale:
			return sprite1.scale;
		default:
			return Vector3.zero;
		}
	}
	
	private Color GetAnimIniColorValue () {
		switch(animParam) {
		case TweenParam.SpriteRendererColor:
			return sprite2.color;
		case TweenParam.tk2dSpriteColor:
			return sprite1.color;
		case TweenParam.TextMeshColor:
			return sprite3.color;
		case TweenParam.tk2dTextMeshColor:
			return sprite4.color;
		case TweenParam.TextMeshProColor:
			return sprite5.color;
		case TweenParam.GraphicColor:
			return sprite6.color;
		default:
			return Color.white;
		}
	}
}

}//ns
