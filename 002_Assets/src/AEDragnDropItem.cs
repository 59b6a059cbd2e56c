/*
 * Lets the player drag from one tk2dUIItem to another. A press starts coDelayDrag, and if it is
 * held for delayMax seconds without moving distanceMax world units, startDrag shows dragItem.
 * Update then keeps dragItem under the pointer while hit-testing targets and calling DragRange on
 * entry and exit. On release, OnRelease calls DragEnd on both source and target when a target is
 * in range, or DragCancel otherwise. Subclasses react through the virtual callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(tk2dUIItem))]
public class AEDragnDropItem : MonoBehaviour {

	/// <summary>
	/// Bi is an alias with the same value as Bidirectional.
	/// </summary>
	public enum DragDir {
		None = 0,
		Send = 1,
		Receive = 2,
		Bidirectional = 3,
		Bi = Bidirectional,
	}

	public DragDir dragDir = DragDir.Bidirectional;

	public new Camera camera;
	public List<AEDragnDropItem> targets;
	public Transform dragItem;

	tk2dUIItem uiItem;
	Vector3 touchDownPos;
	bool isPressed;

	bool dragging;
	bool inDragRange;
	AEDragnDropItem itemInRange;

	protected virtual void Awake() {
		uiItem = GetComponent<tk2dUIItem>();
		// disable drag visual
		if( dragItem.gameObject.activeSelf ) {
			dragItem.gameObject.SetActive(false);
		}
	}
	protected virtual void Start() {

	}
	protected virtual void OnDestroy() {
		
	}
	protected virtual void OnEnable () {
		uiItem.OnDown += OnDown;
		uiItem.OnRelease += OnRelease;
	}
	protected virtual void OnDisable () {
		uiItem.OnDown -= OnDown;
		uiItem.OnRelease -= OnRelease;
	}
	protected virtual void Update() {
		if( dragging ) {
			Vector3 inputPos = worldDragPosition;
			this.dragItem.position = inputPos;
			AEDragnDropItem newItem = null;
			// The first non-null target that can receive, is not this item, and whose collider
			// bounds hold the pointer wins.
			foreach( var a in targets ) {
				if( a != null ) {
					if( a.dragDir == DragDir.Receive || a.dragDir == DragDir.Bidirectional ) {
						if( a != this && AE.Mathg.PointInRectBounds(inputPos,a.itemBounds) ) {
							newItem = a;
							break;
						}
					}
				}
			}


			if( newItem == null ) {
				if( itemInRange != null ) {
					if( itemInRange.inDragRange ) { // out
						itemInRange.DragRange(false);
						itemInRange = null;
					}
				}
			} else { // newItem != null
				// DragRange(true) fires once per entry, and the previous target, if any, gets
				// DragRange(false) first.
				if( newItem.inDragRange == false ) { // in
					if( itemInRange != null ) {
						itemInRange.DragRange(false);
					}
					itemInRange = newItem;
					itemInRange.DragRange(true);
				}
			}
		}
	}

	protected virtual void DragStart() {
		// Callback for drag started
	}
	protected virtual void DragEnd(bool isSource) {
		// Callback for drag end
		inDragRange = false;
	}
	protected virtual void DragCancel() {
		// Callback for drag canceled
		inDragRange = false;
	}
	protected virtual void DragRange(bool inOrOut) {
		// Callback for drag range
		inDragRange = inOrOut;
	}

	void OnDown() {
		isPressed = true;
		touchDownPos = worldDragPosition;
		StartCoroutine(coDelayDrag());
	}
	void OnRelease() {
		isPressed = false;
		if( dragging ) {
			if( itemInRange != null) {
				// The source gets DragEnd(true) before the target gets DragEnd(false).
				DragEnd(true);
				if( itemInRange != null ) {
					itemInRange.DragEnd(false);
				}
			} else {
				DragCancel();
			}
		} 
		dragging = false;
		itemInRange = null;
		inDragRange = false;
		dragItem.gameObject.SetActive(false);
	}
	/// <summary>
	/// Uses dragItem's z so the dragged visual stays on its own depth plane.
	/// </summary>
	Vector3 worldDragPosition {
		get {
			Vector3 v = camera.ScreenToWorldPoint(uiItem.Touch.position);
			v.z = dragItem.transform.position.z;
			return v;
		}
	}

	Bounds itemBounds {
		get {
			// Without a Collider2D an empty Bounds at the origin is returned.
			return GetComponent<Collider2D>() == null ? new Bounds() : GetComponent<Collider2D>().bounds;
		}
	}

	void startDrag() {
	    // Only Send items, and Bidirectional items still pressed, start a drag; Receive items
	    // never do.
	    if( ((isPressed && dragDir == DragDir.Bidirectional)) || dragDir == DragDir.Send) {
	      if( uiItem.ParentUIItem != null ) {
	        tk2dUIScrollableArea area = uiItem.ParentUIItem.GetComponent<tk2dUIScrollableArea>();
	        if( area != null ) {
	          // Releases the parent scrollable area's background item before the drag takes over
	          // the press.
	          area.backgroundUIItem.Release();
	        }
	      }
	      dragging = true;
	      dragItem.position = worldDragPosition;
	      dragItem.gameObject.SetActive(true);
	      DragStart();
	    }
	}
	protected AEDragnDropItem TargetItem {
		get {
			return itemInRange;
		}
	}
	protected void CancelDrag() {
		uiItem.Exit();
		uiItem.Release();
    }

	const float delayMax = .1125f;
	const float distanceMax = .4f;
	IEnumerator coDelayDrag() {
		float delay = delayMax;
		// The wait ends on release, on timeout or on moving 0.4 units, and only a timeout leads to
		// startDrag; at 60 fps the 0.1125 seconds run out after 7 frames.
		while( isPressed && delay >= 0 && Vector3.Distance(touchDownPos,worldDragPosition) < distanceMax ) {
			delay -= Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		if( delay <= 0 ) {		
			startDrag();
		}
	}
}
