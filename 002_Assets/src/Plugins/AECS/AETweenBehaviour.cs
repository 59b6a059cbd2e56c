/*
 * Builds and starts a tween on this object's transform when enabled, using the color range for
 * color parameters and the position range otherwise; on disable it stops and forgets the tween
 * unless continueOnDisable is set.
 */
using UnityEngine;
using System;

namespace AE{
public class TweenBehaviour:UnityEngine.MonoBehaviour {

	Tween anim;
	public Color startColor,endColor;
	public Vector3 startPos,endPos;
	public float time = 1.0f, delay;
	public TweenParam param;
	public TweenMode lerpMode = TweenMode.Linear;
	public TweenWrapMode wrapMode = TweenWrapMode.OneWay;
	public bool continueOnDisable = false;

	void OnEnable() {
		// With continueOnDisable set, anim survives disabling, so re-enabling neither rebuilds nor
		// restarts it.
		if (anim == null) {

			if( param == TweenParam.GraphicColor || 
				param == TweenParam.SpriteRendererColor ||
				param == TweenParam.TextMeshColor ||
				param == TweenParam.TextMeshProColor ||
				param == TweenParam.tk2dSpriteColor ||
				param == TweenParam.tk2dTextMeshColor ) {
				
				anim= Tween.Create(this.transform, param, time)
					.Range(startColor, endColor)
					.Delayed(delay)
					.LerpMode(lerpMode)
					.WrapMode(wrapMode);
			}
			else {
				anim = Tween.Create(this.transform, param, time)
					.Range(startPos, endPos)
					.Delayed(delay)
					.LerpMode(lerpMode)
					.WrapMode(wrapMode);
			}
		
			anim.Start ();
		}
	}

	void OnDisable() {
		if (continueOnDisable == false) {
			if (anim.transform == transform)	// a one-way tween that ended went back to the pool, and may be another one now
				anim.Stop ();
			// Cleared so the next OnEnable builds a fresh tween.
			anim = null;
		}
	}
}

} // ns
