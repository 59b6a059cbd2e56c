/*
 * Shows a long list of rows inside a tk2d scrollable area but creates only enough cell objects to
 * fill the visible area plus one, then moves and re-indexes them as the content scrolls. Callers
 * supply the row count and the row contents through the delegate fields. Update polls that count
 * and rebuilds the cells through RecalculateUI when it changes, then calls ReuseCells every frame
 * to rotate cells between the ends of the linked list. Optional snapping moves the content to the
 * nearest row boundary with a coroutine once it nearly stops, and pager mode jumps pageItemsCount
 * rows when a drag is released. A static list of live instances lets ToogleEnabledAll switch input
 * for all of them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

#region DELEGATES
/// <summary>
/// Returns the total row count. Update polls it every frame, so a changed return value triggers a
/// rebuild.
/// </summary>
public delegate int delItemsCount();
/// <summary>
/// Fills a cell object with one row's data. It is called after a rebuild and whenever ReuseCells
/// moves a cell to a new visible row.
/// </summary>
public delegate void delSetItemAtRow(GameObject _newCell, int atRow);
/// <summary>
/// Reports the row the content has settled on, once for each change of snapped row.
/// </summary>
public delegate void delMagnetizedAtRow(int atRow);
/// <summary>
/// Receives each cell object only when it is first created, not when a parked cell is reused.
/// </summary>
public delegate void delNewCellRow(System.Object row); 
#endregion

[RequireComponent(typeof(tk2dUIScrollableArea))]
public class AEScrollViewHandler : MonoBehaviour {
	#region TK2D_SCROLLVIEW REFERENCES
	private Transform contentHolder;
	#endregion
	
	#region VARIABLES
	/// <summary>
	/// Number of rows a pager-mode drag moves, in either direction.
	/// </summary>
	[Range(1,100)] public int pageItemsCount = 1;
	public GameObject scrollViewItemSample;

	/*float necessary to snap to rows on release*/
	public float itemExtend = 2;  
	/// <summary>
	/// One row's pitch along the scroll axis is itemExtend * 2 + rowSpacing; with the defaults that
	/// is 2 * 2 + 0.1 = 4.1 units.
	/// </summary>
	public float rowSpacing = 0.1f;
	/// <summary>
	/// Added once to ContentLength after the last row.
	/// </summary>
	public float additionalEndSpace = 1;
	public bool magnetizeToRowTopLeft;
	/// <summary>
	/// initiate switches magnetizeToRowTopLeft on when this is set, because paging depends on
	/// snapping.
	/// </summary>
	public bool AsScrollPager;
	public bool addCollidersToItemBoundsCalc;
	
	public delItemsCount del_ItemsCount;
	public delSetItemAtRow del_SetItemAtRow;
	public delMagnetizedAtRow del_MagnetizedAtRow;
	public delNewCellRow NewCellRow;
	#endregion
	
	#region PRIVATE VARIABLES
	private class IndexItem {
		public int index;
		public GameObject gameObject;
		
		public IndexItem(int index, GameObject gameObject) {
			this.index = index;
			this.gameObject = gameObject;
		}
	}
	
	/// <summary>
	/// items holds the cells in use, ordered by row index from first to last. itemsRest holds
	/// parked cells, which are reused before any new object is instantiated.
	/// </summary>
	LinkedList<IndexItem> items = new LinkedList<IndexItem>();
	LinkedList<IndexItem> itemsRest = new LinkedList<IndexItem>();
	tk2dUIScrollableArea scrollView;
	tk2dUILayout layout;
	int itemsCount;
	//SCROLL
	Vector3 contentLastPos = Vector3.zero;
	Vector3 deltaPosition = Vector3.zero;
	bool mouseScrolling;
	bool magnetizing;
	tk2dUIItem scrollUIItem;
	/// <summary>
	/// How far past either end LateUpdate lets the content be dragged. It is static, so all
	/// instances share it.
	/// </summary>
	public static float scrollOutThereshold = 6.4f;
	float deltaScroll; //check for zero
	int magnetizedAtRow = 0;
	/// <summary>
	/// Starts at -1 so that the first snapped row is always reported.
	/// </summary>
	int magnetizedAtRowLast = -1;
	/// <summary>
	/// Offset added to parked cells to move them far off along z.
	/// </summary>
	Vector3 banish = Vector3.forward * 1000;
	bool initiated = false;
	int lastMin, lastMax;
	float scrollDownPos=0;
	int onDownMagnetizedRow=0;
	#endregion
	
	#region GLOBAL LIST
	/// <summary>
	/// Every live instance, so that ToogleEnabledAll can reach them all.
	/// </summary>
	static List<AEScrollViewHandler> list = new List<AEScrollViewHandler>();
	#endregion
	
	#region GLOBAL FUNCTIONS
#region TOOGLE ENABLED
	/// <summary>
	/// Calls initiate first so that scrollView and scrollUIItem are assigned even if Start has not
	/// run yet. Each instance needs a BoxCollider2D.
	/// </summary>
	public static void ToogleEnabledAll(bool enabled) {
		foreach (AEScrollViewHandler item in list) {
			item.initiate();
			item.GetComponent<BoxCollider2D>().enabled = enabled;
			item.scrollView.enabled = enabled;
			item.scrollUIItem.enabled = enabled;
		}
	}
#endregion
	
#region AWAKE
	/// <summary>
	/// Registers the instance and fetches the scroll area, its content container and the layout
	/// before any Start runs.
	/// </summary>
	void Awake() {
		list.Add(this);
		if (scrollView == null) {
			//PREPARE SCROLLVIEW COMPONENTS		
			scrollView = GetComponent<tk2dUIScrollableArea>();
			contentHolder = scrollView.contentContainer.transform;			
		}
		
		if (layout == null) {
			layout = GetComponent<tk2dUILayout>();
			//CONFIGURE LAYOUT
			layout.Refresh();
		}
	}
#endregion
	
#region ON DESTROY
	void OnDestroy() {
		list.Remove(this);
	}
#endregion
	
#region START
	void Start() {
		initiate();
	}
#endregion
	
#region UPDATE
	/// <summary>
	/// Runs in this order: rebuild if the count changed, then snap, then store the frame's
	/// movement, then recycle cells for the new position.
	/// </summary>
	void Update() {
		if (del_ItemsCount != null)
			if (itemsCount != del_ItemsCount()) 
				RecalculateUI();
		
		//HOLD/MAGNETIZE SCROLL
		if (magnetizeToRowTopLeft && !ScrollingFreely ) {
			// Distance the content moved since the previous frame.
			deltaScroll = Vector3.Distance( contentLastPos,contentHolder.localPosition);
			// Zero movement together with a different row means the content has just come to rest
			// on a new row.
			if (deltaScroll == 0 && magnetizedAtRow != GetMagnetizeRow(ContentPosition)) { //just snapped
				int magn = GetMagnetizeRow (ContentPosition );
				// GetMagnetizeRow returns itemsCount past the end, so that value is ignored here.
				if (magn >= 0 && magn < itemsCount) {
					magnetizedAtRow = magn;
				}
				if (del_MagnetizedAtRow != null && magnetizedAtRow != magnetizedAtRowLast &&  itemsCount != 0) {
					magnetizedAtRowLast = magnetizedAtRow;
					del_MagnetizedAtRow (magnetizedAtRow);
				}
			} 
			
			//PROCESS SNAP
			if (!mouseScrolling && !magnetizing && deltaScroll < 0.135f) {
				// Once the content is nearly still and not held by the pointer, it is pulled to
				// the boundary of its nearest row.
				int magnetizedRow = GetMagnetizeRow( IsXorYAxis ? contentHolder.localPosition.x : contentHolder.localPosition.y);
				if (magnetizedRow >= 0 && magnetizedRow < itemsCount) {
					Vector3 cpos = contentHolder.localPosition;
					if (IsXorYAxis) {
						cpos.x = GetMagnetizePositionForRow( magnetizedRow );
					}else {
						cpos.y = GetMagnetizePositionForRow( magnetizedRow );
					}
					
					// The 0.05 tolerance stops the coroutine from restarting when the content is
					// already in place.
					if (Vector3.Distance (contentHolder.localPosition, cpos) > 0.05f)
						StartCoroutine(coMagnetize(cpos));
				}
			}
		}
		
		// DELTA SCROLL CALCULATION
		deltaPosition = contentHolder.localPosition - contentLastPos;
		// The position is stored after the snap check so that next frame's deltaScroll compares
		// against this frame.
		contentLastPos = contentHolder.localPosition;
		
		ReuseCells ();
	}
#endregion
	
#region LATE UPDATE
	/// <summary>
	/// Clamps only when the content is longer than the view. Example on the Y axis with content 41
	/// and view 20: the allowed range is -6.4 to 21 + 6.4 = 27.4.
	/// </summary>
	void LateUpdate() {
		if (ContentLength > VisibleAreaLength) {
			if ( IsXorYAxis ) { //X AXIS
				float lower = scrollOutThereshold;
				float upper = -(ContentLength - VisibleAreaLength) - scrollOutThereshold;
				ContentPosition = ContentPosition > lower ? lower : ContentPosition < upper ? upper : ContentPosition;
			} else { //Y AXIS
				float lower = -scrollOutThereshold;
				float upper = (ContentLength - VisibleAreaLength) + scrollOutThereshold;
				ContentPosition = ContentPosition < lower ? lower : ContentPosition > upper ? upper : ContentPosition;
			}
		}
	}
#endregion
#endregion
	
	#region PUBLIC FUNCTIONS
	/// <summary>
	/// Initializes if needed, then rebuilds the cells and keeps the current row.
	/// </summary>
	public void ReloadData() {		
		initiate();
		RecalculateUI();
	}
#region SET SCROLL POSITION
	/// <summary>
	/// Clamps pos to the scrollable range, [-max, 0] on X and [0, max] on Y, then takes its
	/// absolute value. Clearing magnetizing ends a running coMagnetize loop at its next step.
	/// Resetting contentLastPos keeps the jump from counting as scroll movement.
	/// </summary>
	public void SetScrollPosition( float pos ) {
		StopCoroutine("coMagnetize");
		scrollView.smoothScroll = true;
		magnetizing = false;
		float max = scrollView.ContentLength > scrollView.VisibleAreaLength ? scrollView.ContentLength - scrollView.VisibleAreaLength : 0;
		pos = Mathf.Abs( IsXorYAxis ? Mathf.Clamp (pos, -max, 0) : Mathf.Clamp (pos, 0, max));
		scrollView.ContentContainerOffset = IsXorYAxis ? new Vector3(pos, 0, contentHolder.localPosition.z) : new Vector3(0, pos, contentHolder.localPosition.z);
		contentLastPos = contentHolder.localPosition;
	}
#endregion
	
#region SET SCROLL POSITION ANIMATED
	/// <summary>
	/// Clamps the row's position into the scrollable range and animates to it. Setting magnetizing
	/// blocks Update's own snap meanwhile.
	/// </summary>
	public void SetScrollPositionAtRowAnimated(int row) {
		Vector3 cpos = Vector3.zero;
		if (IsXorYAxis) {
			cpos.x = Mathf.Clamp (GetMagnetizePositionForRow( row ), -(scrollView.ContentLength - scrollView.VisibleAreaLength), 0);
		}else {
			cpos.y = Mathf.Clamp (GetMagnetizePositionForRow( row ), 0, scrollView.ContentLength - scrollView.VisibleAreaLength);
		}
		
		magnetizing = true;
		StartCoroutine(coMagnetize(cpos));
	}
	/// <summary>
	/// Jumps to the row without animation.
	/// </summary>
	public void SetScrollToItem(int pos) {
		SetScrollPosition( GetMagnetizePositionForRow (pos));
	}
#endregion
	
	/// <summary>
	/// Example with the defaults: row 3 gives 3 * 4.1 = 12.3, negated on the X axis.
	/// </summary>
	public float GetMagnetizePositionForRow( int row) {
		if (IsXorYAxis) {
			return row * -( itemExtend * 2 + rowSpacing );
		} 
		return row * ( itemExtend * 2 + rowSpacing );
	}
	#region TOOLS
	#region INITIALIZE COMPONENTS
	/// <summary>
	/// Guarded by initiated, so the OnReshape, OnDown and OnRelease handlers are each subscribed
	/// only once.
	/// </summary>
	void initiate() {
		if (!initiated) {
			initiated = true;
			if (scrollView == null) {
				//PREPARE SCROLLVIEW COMPONENTS		
				scrollView = GetComponent<tk2dUIScrollableArea>();
				contentHolder = scrollView.contentContainer.transform;			
			}
			
			if (layout == null) {
				layout = GetComponent<tk2dUILayout>();
			}
			layout.OnReshape += ReshapeLayout;
			
			UpdateVisibleAreaLength();
			
			scrollUIItem = scrollView.GetComponent<tk2dUIItem>();
			scrollUIItem.OnDown += OnScrollDown;
			scrollUIItem.OnRelease += OnScrollRelease;
			
			if (AsScrollPager && !magnetizeToRowTopLeft) {
				magnetizeToRowTopLeft = true;
			}
		}
	}
#endregion
	
#region UPDATE VISIBLE AREA LENGTH
	/// <summary>
	/// Length of the layout along the scroll axis, divided by the x lossy scale, minus 0.01.
	/// </summary>
	void UpdateVisibleAreaLength() {
		scrollView.VisibleAreaLength = (1/transform.lossyScale.x) * Mathf.Abs( (IsXorYAxis ? layout.GetMaxBounds().x : layout.GetMaxBounds().y) - (IsXorYAxis ? layout.GetMinBounds().x : layout.GetMinBounds().y)) - 0.01f;
	}
#endregion
	
#region RECALCULATE UI
	/// <summary>
	/// Reads the count, creates, reuses or parks cells so that min(VisibleItemsCount, itemsCount)
	/// are in use, refills them, then restores the scroll position.
	/// </summary>
	void RecalculateUI() {
		if (del_ItemsCount != null) {
			itemsCount = del_ItemsCount();
			
			if (scrollViewItemSample == null) {
				AE.Utils.print("WARNING: ScrollView sample item missing![" + this.name + "]"); 
				return;
			}
			
			//ADD OR REMOVE as NEEDED [START WITH WHAT WE HAVE]
			int itemsCountToCreate = Mathf.Min (VisibleItemsCount, itemsCount);
			// Walks the cells already in use so that they are kept before new ones are taken.
			LinkedListNode<IndexItem> item = items.First;
			
			if (!scrollViewItemSample.activeSelf)
				scrollViewItemSample.SetActive(true);
			// With no rows the sample, which serves as the first cell, is hidden.
			if (itemsCountToCreate == 0) 
				scrollViewItemSample.SetActive(false);
				
				
			IndexItem newItem;
			for (int i = 0; i < itemsCountToCreate; i++) {
				if ( i < items.Count ) {
					//USE CURRENT ITEM
					newItem = item.Value;
					item = item.Next;
				} else if ( itemsRest.Count == 0 ) {
					//CREATE NEW
					newItem = new IndexItem(i,  i == 0 ? scrollViewItemSample : Instantiate( scrollViewItemSample ) as GameObject);
					// New cells are parented under the content container and copy the sample's
					// scale.
					newItem.gameObject.transform.parent = contentHolder;
					newItem.gameObject.transform.localScale = scrollViewItemSample.transform.localScale;
					items.AddLast( newItem );
					
					if (NewCellRow != null)
						NewCellRow(newItem.gameObject);
				}else {
					//REUSE RESTING ITEM
					LinkedListNode<IndexItem> restingItem = itemsRest.Last;
					itemsRest.RemoveLast();
					newItem = restingItem.Value;
					items.AddLast(restingItem);
				}
				
				// Each cell is placed at rows 0 to n-1 here. ReuseCells then shifts the cells to
				// the rows that are actually visible.
				newItem.gameObject.transform.localPosition = GetItemPositionForRow(i);
				newItem.index = i;
			}
			
			//MOVE RESTING ITEMS TO BANISH
			if (itemsCountToCreate < items.Count) {
				// Extra cells move from the tail of items to itemsRest.
				while ( items.Count != itemsCountToCreate ) {
					LinkedListNode<IndexItem> FromUsingToBanish = items.Last;	
					items.RemoveLast();			
					itemsRest.AddLast(FromUsingToBanish);
				}
			}
			// Every parked cell gets the banish offset added to its current position.
			if ( itemsRest.Count != 0 ) {
				LinkedListNode<IndexItem> itemTraverse = itemsRest.First;
				do {
					itemTraverse.Value.gameObject.transform.localPosition += banish;
				}while ((itemTraverse = itemTraverse.Next) != null);
			}
			
			//UPDATE REAL INDEX
			if (del_SetItemAtRow != null) {
				foreach (IndexItem ri in items) {
					del_SetItemAtRow(ri.gameObject, ri.index);
				}
			}
			// Keeps the current row and snaps to its boundary when snapping is on, then applies
			// the new content length.
			int magnetizedRow = GetMagnetizeRow (ContentPosition );
			float contPos = magnetizeToRowTopLeft ? GetMagnetizePositionForRow(magnetizedRow) : ContentPosition;
			scrollView.ContentLength = ContentLength;
			SetScrollPosition( contPos );
			ReuseCells();
		}
	}
#endregion

	/// <summary>
	/// Example on the Y axis, pitch 4.1: pos 10 gives 10 / 4.1 = 2.44, which rounds to row 2. The
	/// result is 0 before the start or when the content fits, and itemsCount past the end.
	/// </summary>
	int GetMagnetizeRow( float pos ) {
		if (ContentLength - scrollView.VisibleAreaLength < 0)
			return 0;
		if (IsXorYAxis) {
			//X AXIS
			if (pos > 0)
				return 0;
			if (pos < -(ContentLength - scrollView.VisibleAreaLength))
				return itemsCount;
		} else if (!IsXorYAxis) {
			//Y AXIS
			if (pos < 0)
				return 0;
			if (pos > (ContentLength - scrollView.VisibleAreaLength))
				return itemsCount;
		}
		
		return Mathf.RoundToInt( Mathf.Abs(pos) / ((itemExtend * 2) + rowSpacing));
	}

#region GET ITEM POSITION FOR ROW
	/// <summary>
	/// Centre of the row: (row + 0.5) * pitch, so row 0 sits at 2.05 with the defaults. Rows run
	/// positive on X and negative on Y, centred on the cross axis, at z -0.05.
	/// </summary>
	Vector3 GetItemPositionForRow( int row ) {
		return IsXorYAxis ? new Vector3((row + 0.5f) * itemExtend * 2.0f + (row + 0.5f) * rowSpacing, -NonAxisOffsetByLayout ,-0.05f) : new Vector3(NonAxisOffsetByLayout, -((row + 0.5f) * itemExtend * 2.0f + (row + 0.5f) * rowSpacing),-0.05f);
	}
#endregion

	#region REUSE CELLS
	/// <summary>
	/// Example: visible rows 2 to 7 while cells cover 1 to 6. The first cell moves to the end as
	/// row 7 and is refilled.
	/// </summary>
	void ReuseCells() {
		// When the cells already cover every row, nothing is rotated.
		if (itemsCount == 0 || itemsCount < VisibleItemsCount)
			return;
		int min = VisibleFirst;
		int max = min + VisibleItemsCount - 1;
		lastMin = items.First.Value.index;
		lastMax = items.Last.Value.index;
		if (min == lastMin && max == lastMax) //there seems to be no need to recicle
			return;
		//SEQUENTIALLY REUSE ITEMS IN EXTREMS
		while (min < lastMin) {
			lastMin--;
			// Scrolling back: the tail cell moves to the head and takes the row before lastMin.
			LinkedListNode<IndexItem> last = items.Last;
			
			items.RemoveLast();
			items.AddFirst( last );
			last.Value.index = lastMin;
			if (AE.Mathg.Between( lastMin, min, max ) ) {
				last.Value.gameObject.transform.localPosition = GetItemPositionForRow(lastMin);
				del_SetItemAtRow(last.Value.gameObject, lastMin);
			}
		}
		// Scrolling forward: the head cell moves to the tail and takes the row after lastMax.
		while (max > lastMax) {
			lastMax++;
			LinkedListNode<IndexItem> first = items.First;
			
			items.RemoveFirst();
			items.AddLast( first );
			first.Value.index = lastMax;
			if (AE.Mathg.Between( lastMax, min, max ) ) {
				first.Value.gameObject.transform.localPosition = GetItemPositionForRow(lastMax);
				del_SetItemAtRow(first.Value.gameObject, lastMax);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// A layout reshape changes the visible length, so the cells are rebuilt.
	/// </summary>
	void ReshapeLayout( Vector3 v1, Vector3 v2 ) {
		ReloadData();
	}
	#endregion
	#endregion
	
	#region PUBLIC PROPERTIES
	public tk2dUIScrollableArea ScrollView { get { return scrollView; } } 
	
	public float ContentLength {
		get {
			// Example with 10 rows and the defaults: 10 * 4 + 10 * 0.1 + 1 = 42.
			return (itemsCount * (itemExtend * 2.0f)) + (itemsCount * rowSpacing ) + additionalEndSpace;
		}
	}
	
	public int CurrentMagnetizedRow {
		get {
			return Mathf.Clamp (GetMagnetizeRow(IsXorYAxis ? contentHolder.localPosition.x : contentHolder.localPosition.y), 0, itemsCount);
		}
	}
	#endregion
	
	#region INTERNAL PROPERTIES
	public float VisibleAreaLength {
		get {
			return scrollView.VisibleAreaLength;
		}
	}
	
	bool IsXorYAxis { get { return scrollView.scrollAxes == tk2dUIScrollableArea.Axes.XAxis; } }
	public float ContentPosition {
		get {
			return IsXorYAxis ? contentHolder.localPosition.x : contentHolder.localPosition.y;
		}
		set {
			Vector3 v = contentHolder.localPosition;
			if (IsXorYAxis) {
				v.x = value;
			}else v.y = value;
			contentHolder.localPosition = v;
		}
	}
	
	/// <summary>
	/// Scroll distance from the start as a non-negative value, 0 before the start on either axis.
	/// </summary>
	float ContentPositionClamped {
		get {
			return IsXorYAxis ? ContentPosition >=0 ? 0 : -ContentPosition : ContentPosition < 0 ? 0 : ContentPosition;
		}
	}
	
	float ItemSize {
		get {
			return 2 * itemExtend;
		}
	}
	
	int VisibleFirst {
		get {
			float div = ItemSize + rowSpacing;
			// Example: a distance of 10.3 with pitch 4.1 gives row 2, capped so that the last
			// cells still end at the last row.
			return  (int)Mathf.Clamp(ContentPositionClamped / div, 0, itemsCount > VisibleItemsCount ? itemsCount - VisibleItemsCount : 0);
		}
	}
	
	int VisibleItemsCount {
		get {
			// Example: a view of 20 gives ceil(20 / 4.1) = 5, plus one for a partly shown row = 6.
			return Mathf.CeilToInt(scrollView.VisibleAreaLength / (ItemSize + rowSpacing)) + 1 ;
		}
	}
	
	float NonAxisOffsetByLayout {
		get {
			// Half of the layout's cross-axis size, scaled like the visible length.
			float length = (IsXorYAxis ? layout.GetMaxBounds().y - layout.GetMinBounds().y : layout.GetMaxBounds().x - layout.GetMinBounds().x) * 0.5f;
			return length * (1/transform.lossyScale.x);
		}
	}
	
	float DeltaScrollPosition {
		get {
			return IsXorYAxis ? deltaPosition.x : deltaPosition.y;
		}
	}
	
	bool ScrollingFreely {
		get {
			// True while the content is dragged past either end, and snapping is skipped then.
			return IsXorYAxis ? ContentPosition < -(ContentLength - VisibleAreaLength) || ContentPosition > 0 : ContentPosition < 0 || ContentPosition > (ContentLength - VisibleAreaLength);
		}
	}
	#endregion
	

#region UI EVENT HANDLERS
	/// <summary>
	/// In pager mode, the position and row at press time are recorded to judge the drag on release.
	/// </summary>
	void OnScrollDown() {
		mouseScrolling = true;
		magnetizing = false;
		if (AsScrollPager) {
			scrollDownPos = ContentPosition;
			int magnCurrent = GetMagnetizeRow(ContentPosition);
			// A negative row keeps the previous value.
			onDownMagnetizedRow = magnCurrent < 0 ? onDownMagnetizedRow : magnCurrent;
		}
	}
#endregion
	
#region UI EVENT RELEASES
	/// <summary>
	/// A drag of more than 1.35 units moves one page forward or back from the row recorded at press
	/// time, within the row range.
	/// </summary>
	void OnScrollRelease() {
		if( !scrollUIItem.enabled)return;
		if (AsScrollPager) {
			if (ContentPosition - scrollDownPos < -1.35f)
				if (onDownMagnetizedRow < itemsCount - pageItemsCount) {
					SetScrollPositionAtRowAnimated( onDownMagnetizedRow + pageItemsCount);
				}
				
			if (ContentPosition - scrollDownPos > 1.35f) 
				if (onDownMagnetizedRow >= pageItemsCount) {
					SetScrollPositionAtRowAnimated( onDownMagnetizedRow - pageItemsCount );
				}	
		}
		mouseScrolling = false;
	}
#endregion
	
#region MAGNETIZE SCROLL
	/// <summary>
	/// step grows by 2.5 per second, so the move takes about 0.4 seconds with SmoothStep easing. It
	/// stops early if magnetizing is cleared, and smoothScroll is off meanwhile.
	/// </summary>
	IEnumerator coMagnetize(Vector3 dest) {
		Vector3 from = contentHolder.localPosition;
		float step = 0;
		float f = 2.5f;
		float v1 = IsXorYAxis ? from.x : from.y;
		float v2 = IsXorYAxis ? dest.x : dest.y;
		magnetizing = true;
		scrollView.smoothScroll = false;
		while (step != 1 && magnetizing) {
			step = Mathf.Clamp01(step + Time.deltaTime * f );
			Vector3 r = contentHolder.localPosition;
			if (IsXorYAxis) {
				r.x = Mathf.Abs(Mathf.SmoothStep(v1, v2, step));
			} else {
				r.y = Mathf.Abs(Mathf.SmoothStep(v1, v2, step));
			}
			scrollView.ContentContainerOffset = r;
			yield return new WaitForEndOfFrame();
		}
		scrollView.smoothScroll = true;
		magnetizing = false;
	}
#endregion
}
