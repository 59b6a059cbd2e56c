/*
 * Single persistent object that advances every registered tween and every delayed call once per
 * LateUpdate, using unscaled frame time so that Time.timeScale does not slow them. Additions and
 * removals go into pending lists. Removals are applied before the step pass and additions after
 * it, which lets tweens and callbacks start or stop themselves while the active list is being
 * iterated. Delayed calls are handled the same way, after the tweens.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AE {
public sealed class TweenEngine:UnityEngine.MonoBehaviour {

	#region statics

	static TweenEngine instance;

	public static float deltaTime;
	float lastFrameTime;

	public static TweenEngine Instance
	{
		get {
			// Created on demand only in play mode; in edit mode this returns null unless an
			// instance already exists.
			if (instance == null && Application.isPlaying) {
				GameObject go = new GameObject ("TweenEngine");
				instance = go.AddComponent<TweenEngine>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			return instance;
		}
	}

	List<BaseTween> anims = new List<BaseTween>();

	public BaseTween[] ActiveAnimations { get { return anims.ToArray(); } }

	List<BaseTween> addList = new List<BaseTween>();
	List<BaseTween> delList = new List<BaseTween>();

	void Awake() {
		if (instance == null) {
			instance = this;
			if (Application.isPlaying) {
				DontDestroyOnLoad(this.gameObject);
			}
		} else if (instance != this) {
			if (Application.isPlaying) {
				Destroy(this.gameObject);
			} else {
				DestroyImmediate(this.gameObject);
			}
		}
	}

	void Start() {
		this.lastFrameTime = Time.unscaledTime;
	}

	void Destroy() {
		anims.Clear ();
		addList.Clear ();
		delList.Clear ();
		delayM.Clear ();
		delayMAdd.Clear ();
		delayMRem.Clear ();
	}

	void LateUpdate() {

		deltaTime = Time.unscaledDeltaTime;
		this.lastFrameTime = Time.unscaledTime;

		if (this.delList.Count != 0) {
			anims.RemoveAll ((BaseTween obj) => { 
				return this.delList.Contains (obj);
			});
			this.addList.RemoveAll ((BaseTween obj) => { 
				return this.delList.Contains (obj);
			});
			this.delList.Clear ();
		}

		if(anims.Count != 0 ) {
			foreach(var t in anims) {
					t._Step( TweenEngine.deltaTime );
			}
		}

		if(this.addList.Count != 0) {
			anims.AddRange(this.addList);
			this.addList.Clear();
		}

		if( delayMRem.Count != 0) {

			delayM.RemoveAll( (DelayedInvokation obj) => {
				return delayMRem.Contains(obj);
			});
			delayMAdd.RemoveAll( (DelayedInvokation obj) => {
				return delayMRem.Contains(obj);
			});

			delayMRem.Clear();
		}

		foreach(var r in delayM) {
			r.Step( deltaTime );
		}

		if(delayMAdd.Count != 0) {
			delayM.AddRange( delayMAdd );
			delayMAdd.Clear();
		}

	}

	public void AddAnimation (BaseTween anim) {
		// Cancels a pending removal; if the tween is still active it is not queued again, so it
		// never appears in the list twice.
		if(delList.Contains(anim)) {
			delList.Remove(anim);
			if(anims.Contains(anim)) return;
		}
		addList.Add ( anim ); 
	}

	public void RemoveAnimation (BaseTween anim) {
		// Cancels a pending add, so a tween started and stopped in the same frame is never
		// stepped.
		if(addList.Contains(anim)) {
			addList.Remove(anim);
		}
		delList.Add ( anim );
	}

	#endregion

	#region timers

public class DelayedInvokation {
	public boolDel method;
	public float delay;
	public float repeat;

	public DelayedInvokation( boolDel method, float delay, float repeating ) {
		this.method = method;
		this.delay = delay;
		this.repeat = repeating;
	}

	public void Step( float deltaTime ) {
		if(delay != 0 ) {
			delay -= deltaTime;
			if(delay <= 0 ) {
				if(method != null) {
					// A false return or a missing method ends the entry; the removal is applied at
					// the start of a later LateUpdate.
					if(!method()) TweenEngine.instance._RemoveDelayedMethod( this );
				}
				else TweenEngine.instance._RemoveDelayedMethod( this );
				
				// Without repeat, delay becomes 0 and the next Step removes the entry; otherwise
				// the countdown restarts from repeat minus the leftover, which is zero or negative
				// here.
				delay = this.repeat==0 ? 0 : this.repeat-delay;
			}
		}
		else TweenEngine.instance._RemoveDelayedMethod( this );
	}
}

	static List<DelayedInvokation> delayM = new List<DelayedInvokation>();
	static List<DelayedInvokation> delayMAdd = new List<DelayedInvokation>();
	static List<DelayedInvokation> delayMRem = new List<DelayedInvokation>();

	public void InvokeDelayed( boolDel method, float delay=0f ) {
		InvokeDelayed( method, delay, 0 );
	}

	public void InvokeDelayed( boolDel method, float delay, float repeat ) {

		// Step treats zero as finished, so a zero delay becomes a tiny positive one that fires on
		// the first pass after the call is queued.
		if (delay == 0)delay = 0.0001f;

		if (method != null) delayMAdd.Add (new DelayedInvokation(method, delay, repeat));
	}


	public void RemoveDelayedMethod( boolDel method ) {
		// Matches by delegate equality in both the active and the pending lists; removal is only
		// queued, so neither list changes while it is iterated.
		foreach(var r in delayM) {
			if( r.method == method) {
				_RemoveDelayedMethod( r );
			}
		}
		foreach(var r in delayMAdd) {
			if( r.method == method) {
				_RemoveDelayedMethod( r );
			}
		}
	}

	void _RemoveDelayedMethod( DelayedInvokation di ) {
		delayMRem.Add( di );
	}

	#endregion

}

} //ns
