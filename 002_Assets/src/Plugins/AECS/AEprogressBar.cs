/*
 * Shows a 0..1 progress value over a sliced background, either by resizing a tk2d foreground
 * sprite or by clipping a clipped sprite. Init runs only in play mode and measures the
 * foreground's natural width and the width that fills the background between the pixel margins;
 * the Progress setter interpolates between those two widths. AnimateProgress runs a coroutine that
 * eases Progress between two values and fires the optional start and end callbacks.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(tk2dSlicedSprite))]
[ExecuteInEditMode()]
public class AEProgressBar : MonoBehaviour {

	public tk2dSlicedSprite background;
	public tk2dSlicedSprite foreground;
	public tk2dClippedSprite foregroundClipped;

	public int pixelsBMarginLeft;
	public int pixelsBMarginRight;
	[Range(-5, -0.001f)]
	public float progressSpriteZOffset = -0.001f;

	[Range(0, 1.0f)]
	public float iniProgress = 0; 	//range 01 from found to max

	public AE.voidEmpty del_OnStartAnimProgress;
	public AE.voidEmpty del_OnEndAnimProgress;

	float progress;
	float unitsDefault;
	float unitsToFull;

	public float Progress
	{
		get{ return progress;}
		set{
			progress = Mathf.Clamp01( value );
			// Zero hides the foreground object instead of shrinking it; the clipped sprite is only
			// touched when this branch did not run.
			if (progress == 0) {
				if (foreground != null && foreground.gameObject.activeSelf) {
					foreground.gameObject.SetActive( false );
				}
				else if(foregroundClipped != null ){
					foregroundClipped.clipTopRight = new Vector2(0, 1);
				}
			}
			else {
				if(foreground != null ){
					if(!foreground.gameObject.activeSelf) foreground.gameObject.SetActive(true);
					Vector2 d = foreground.dimensions;
					// Converts back to pixels at 25 per unit: unitsDefault 1, unitsToFull 7.2 and
					// progress 0.5 give 4.1 * 25 = 102.5.
					d.x =  Mathf.Lerp ( unitsDefault , unitsToFull, progress) * 25;
					foreground.dimensions = d;
				}
				else if(foregroundClipped != null ){
					foregroundClipped.clipTopRight = new Vector2(progress, 1);
				}
			}
		}
	}

	public tk2dSlicedSprite ProgressSprite{ get{ return foreground; } }

	void Awake() {
		if (Application.isPlaying) {
			Init ();
		}
	}

	void Init() {

		float pixPerUnit = 25;

		if (background == null) {
			background = gameObject.GetComponent<tk2dSlicedSprite> ();
		}

		if (foreground != null)
		{
			unitsDefault = foreground.GetCurrentSpriteDef().GetBounds().extents.x * 2;
			// Example: a 200-pixel background with 10-pixel margins gives (200 - 20) / 25 = 7.2
			// units.
			unitsToFull = (background.dimensions.x - pixelsBMarginLeft - pixelsBMarginRight ) / pixPerUnit;

			// Places the foreground at the background's left edge plus the left margin, e.g. (-100
			// + 10) / 25 = -3.6 units.
			foreground.transform.localPosition = new Vector3( ( (-0.5f * background.dimensions.x) + pixelsBMarginLeft) / pixPerUnit , 0, progressSpriteZOffset);
		}

		Progress = iniProgress;
	}



	IEnumerator animateValue( float v1, float v2, float time) {
		float step = 0;

		if( del_OnStartAnimProgress != null ) del_OnStartAnimProgress();

		// Loops until step is clamped exactly to time; with time 0 the loop never runs and only
		// the callbacks fire.
		while (step != time) {
			step = Mathf.Clamp (step+Time.deltaTime, 0, time);
			Progress = Mathf.SmoothStep( v1, v2, step / time);
			yield return new WaitForEndOfFrame();
		}

		if( del_OnEndAnimProgress != null ) del_OnEndAnimProgress();
	}

	public void AnimateProgress( float to, float time) {
		if (gameObject.activeSelf) {
			StartCoroutine ( animateValue( Progress, to, time ) );
		}
	}

	public void AnimateProgress( float from, float to, float time) {
		if (gameObject.activeInHierarchy && enabled) {
			StartCoroutine ( animateValue( from, to, time ) );
		}
		else {
			AE.Utils.print("AEProgresBar can't animate. Script disabled!");
		}
	}
}
