/*
 * Lays out a tk2d tooltip box with an arrow and a TextMeshPro label from width, height, scale and
 * pivot, and animates it in and out. In edit mode Update re-runs the layout every frame; in play
 * mode it does so only when update is set. Play-mode instances register in a static list for
 * FindByID. Show sets the icon, fades the children in, runs coScale and can schedule AutoDismiss.
 * Hide fades out and deactivates after animTime unless Show ran in the meantime. Any left mouse
 * press while the tooltip is active hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

[ExecuteInEditMode]
public class Tooltip : MonoBehaviour {

	[Range(40f, 1000f)]
	public int width = 64;
	[Range(40f, 1000f)]
	public int height = 64;

	[Range(0.1f, 3f)]
	public float scale = 1f;
	
	public tk2dUILayout layout;
	public tk2dSprite arrow;
	public Transform content;
	public tk2dSprite icon;
	public TextMeshPro lb_desc;
	public Vector2 margin;
	public Pivot pivot = Pivot.Left;
	public Vector3 anchorPoint;

	[Range(0.1f, 0.9f)]
	public float arrowAnchor = 0.1f;

	public float autoDismissTime;
	public string id;

	TextContainer lb_desc_container;

	static readonly float animTime = 0.3f;
	float scaleShown;	// the scale that a running coScale ends at; 0 while none runs
	
	bool initiated;
	Vector2 size;

	public bool update;

	public tk2dUIItem uiItem;

	public tk2dBaseSprite arrow_glow;

	public AE.voidEmpty del_OnClick;

	static List<Tooltip> list = new List<Tooltip>();

	public string Text{
		get{ return lb_desc.text; }
		set{ lb_desc.text = value; }
	}

	public bool Active{
		get;
		private set;
	}

	private float ScaleInverse{
		get{ return 1f / scale; }
	}

	/// <summary>
	/// Edit-mode instances skip registration and the click hook; OnDestroy makes the same check
	/// before undoing them.
	/// </summary>
	void Awake(){

		if (!Application.isPlaying)
			return;

		uiItem.OnClick += OnClick;

		list.Add(this);

		if (!initiated) {
			initiated = true;
			init();
		}

	}

	void OnDestroy(){

		if (!Application.isPlaying)
			return;

		uiItem.OnClick -= OnClick;

		// Drops a pending auto-dismiss so it cannot run after destruction.
		AE.TweenEngine.Instance.RemoveDelayedMethod(AutoDismiss);

		list.Remove (this);
	}

	void Update(){

		if (Application.isPlaying) {
			
			Color c = arrow_glow.color;
			
			// Uses real time, so the glow pulse (period about 1.05 s from |sin 3t|) keeps running
			// while timeScale is 0.
			c.a = Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 3f));
			
			arrow_glow.color = c;

			if(Active && Input.GetMouseButtonDown(0))
				Hide();
		}

		if (!Application.isPlaying || update)
			init ();
	}

	void init(){

		size = new Vector2 (width * scale, height * scale);

		if (lb_desc_container == null)
			lb_desc_container = lb_desc.textContainer;

		transform.localScale = Vector3.one * scale;

		float arrowOffsetCoef = 1.1f;

		// The box sits beyond the arrow on the side away from the pivot, half its size plus 1.1
		// units out. arrowAnchor slides it along that edge: Left with arrowAnchor 0.1 puts its
		// center 0.4 of the height above the arrow.
		switch (pivot) {

			case Pivot.Bottom:
			content.localPosition = new Vector3(Mathf.Lerp(0.5f * width * R.pixelToUnitCoef, -0.5f * width * R.pixelToUnitCoef, arrowAnchor), height * R.pixelToUnitCoef * 0.5f + arrowOffsetCoef, 0f);
			break;

			case Pivot.Top:
			content.localPosition = new Vector3(Mathf.Lerp(0.5f * width * R.pixelToUnitCoef, -0.5f * width * R.pixelToUnitCoef, arrowAnchor), height * R.pixelToUnitCoef * -0.5f - arrowOffsetCoef, 0f);
			break;

			case Pivot.Left:
			content.localPosition = new Vector3(width * R.pixelToUnitCoef * 0.5f + arrowOffsetCoef, Mathf.Lerp(0.5f * height * R.pixelToUnitCoef, -0.5f * height * R.pixelToUnitCoef, arrowAnchor), 0f);
			break;

			case Pivot.Right:
			content.localPosition = new Vector3(width * R.pixelToUnitCoef * -0.5f - arrowOffsetCoef, Mathf.Lerp(0.5f * height * R.pixelToUnitCoef, -0.5f * height * R.pixelToUnitCoef, arrowAnchor), 0f);
			break;
		}

		int iconSize = 60;

		// The label starts 0.325 of the 60-pixel icon to the right, and its width excludes the
		// icon and the horizontal margin.
		lb_desc_container.transform.localPosition = new Vector3 (iconSize * 0.325f * R.pixelToUnitCoef, 0f, -0.001f);

		lb_desc_container.width = (width - margin.x - iconSize) *  R.pixelToUnitCoef;
		lb_desc_container.height = (height - margin.y) *  R.pixelToUnitCoef;
	
		if (layout != null) {
			Vector2 vRect = size * R.pixelToUnitCoef;
			
			layout.SetBounds (content.position + new Vector3 (-0.5f * vRect.x, -0.5f * vRect.y, 0f), content.position + new Vector3 (0.5f * vRect.x, 0.5f * vRect.y, 0f));
		}

		ArrowAssemble ();

		transform.localPosition = anchorPoint;
	}

	void OnClick(){

		if (del_OnClick != null)
			del_OnClick ();

		Hide ();
	}

	void ArrowAssemble(){

		switch (pivot) {

			case Pivot.Top:

			arrow.transform.localEulerAngles = Vector3.forward;

			break;
			
			case Pivot.Bottom:
			
			arrow.transform.localEulerAngles = Vector3.forward * 180f;
			
			break;
			
			case Pivot.Left:
			
			arrow.transform.localEulerAngles = Vector3.forward * 90f;
			
			break;

			case Pivot.Right:
			
			arrow.transform.localEulerAngles = Vector3.forward * -90f;
			
			break;
		}
	}

	bool AutoDismiss(){

		if (Active)
		    Hide ();

		return false;
	}

	public void Refresh(){

		init ();
	}

	public enum Mode{
		Info,
		Tap
	}

	public void Show(Mode mode = Mode.Info){

		switch (mode) {

			case Mode.Info:
			icon.SetSprite("a155");
			break;

			case Mode.Tap:
			icon.SetSprite("a151");
			break;
		}

		Active = true;
		
		gameObject.SetActive (true);

		AE.Utils.IterateChildren(transform, delegate(Transform t) {
				AE.Utils.Fade(t, false, 0f, 0f, true);
		});
		
		AE.Utils.IterateChildren(transform, delegate(Transform t) {
				AE.Utils.Fade(t, true, animTime, 0f, true);
		});


		// A Show during coScale restores the target scale first; otherwise the new coScale would
		// take the mid-animation scale as its target.
		if (scaleShown != 0f) {
			StopCoroutine ("coScale");
			scale = scaleShown;
		}
		StartCoroutine ("coScale");

		if (autoDismissTime > 0f) {
			// Removing first makes each Show restart the dismiss timer instead of stacking timers.
			AE.TweenEngine.Instance.RemoveDelayedMethod(AutoDismiss);
			AE.TweenEngine.Instance.InvokeDelayed(AutoDismiss, autoDismissTime);
		}
	}

	public void Hide(){

		if (!Active)
			return;

		Active = false;
		
		AE.Utils.IterateChildren(transform, delegate(Transform t) {
				AE.Utils.Fade(t, false, animTime, 0f, true);
		});
			
		AE.TweenEngine.Instance.InvokeDelayed (delegate() {
			// Skipped if Show ran during the fade, since Active is true again.
			if (gameObject.activeSelf && !Active) {
				transform.localScale = Vector3.one;
				gameObject.SetActive (false);
			}
			return false;
		}, animTime);
	}

	IEnumerator coScale(){

		// Runs 0.24 s from 0.5x to 1.1x of the target scale, then 0.06 s back to 1.0x. time is
		// clamped at 0, so each loop ends on exactly 0.
		scaleShown = scale;
		float scale1 = 0.5f * scale;
		float scale2 = 1.1f * scale;
		float scale3 = 1f * scale;

		float fullTime = animTime * 0.8f;

		float time = fullTime;

		while(time != 0f){
			time = Mathf.Clamp (time - Time.unscaledDeltaTime, 0f, 100f);

			scale = Mathf.SmoothStep(scale1, scale2, (1f - Mathf.InverseLerp(0f, fullTime, time)));

			Refresh();

			yield return new WaitForEndOfFrame();
		}

		fullTime = animTime * 0.2f;
		
		time = fullTime;
		
		while(time != 0f){
			time = Mathf.Clamp (time - Time.unscaledDeltaTime, 0f, 100f);
			
			scale = Mathf.SmoothStep(scale2, scale3, (1f - Mathf.InverseLerp(0f, fullTime, time)));
			
			Refresh();
			
			yield return new WaitForEndOfFrame();
		}
		scaleShown = 0f;
	}

	public enum Pivot{
		Top,
		Bottom,
		Left,
		Right
	}

	public static Tooltip FindByID(string id){

		return list.Find (delegate(Tooltip obj) {
				// Returns the first registered tooltip with that id, or null when none matches.
				return obj.id.Equals (id);
		});
	}

	public static Tooltip Create(){

		// Loads the ToolTip prefab from Resources; its Awake registers it in the list.
		GameObject obj = ((GameObject)GameObject.Instantiate (Resources.Load ("ToolTip")));

		return obj.GetComponent<Tooltip> ();
	}
	
}
