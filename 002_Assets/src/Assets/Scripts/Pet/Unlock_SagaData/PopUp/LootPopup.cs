/*
 * Shows a list of looted items in a scroll view sized to the item count. Awake connects the scroll
 * view's item-count and row-setup delegates to this class, so rows are built on demand from the
 * stored list. Show resizes the layout, fits the scroll collider and visible length, stores the
 * list, scrolls to the top, reloads and opens the popup. Dismissal comes back through ButtonClick
 * from LootPopupButton.
 */
using System;
using UnityEngine;
using AE;

public class LootPopup : MonoBehaviour
{
	public static LootPopup self;
	
	public tk2dUILayout layout;
	public AEScrollViewHandler scroll;
	
	public AEPopup Pop {get; private set;}
	
	private InventoryItemInfoList items;
	
	void Awake () 
	{
		self = this;
		
		Pop = GetComponent<AEPopup>();
		
		scroll.del_ItemsCount = ItemsCount;
		scroll.del_SetItemAtRow = SetItemAtRow;
	}
	void OnDestroy()
	{
		self = null;
	}
	/// <summary>
	/// Returns 0 until Show has stored a list, so a reload before Show builds no rows.
	/// </summary>
	int ItemsCount ()
	{
		return items != null ? items.Count : 0;
	}
	void SetItemAtRow (GameObject obj, int index)
	{
		LootPopupItemUI comp = obj.GetComponent<LootPopupItemUI>();
		comp.SetItem(items[index], index);
	}
	
	public void Show(InventoryItemInfoList items)
	{
		Utils.printFormat("LootPopup.Show : {0}", items.ToJSON);
		
		// resize panel
		Vector3 min = layout.GetMinBounds();
		Vector3 max = layout.GetMaxBounds();
		
		float startY = 7;
		float height = 4.6f;
		// Rows are clamped to 1..6, so an empty list still gets one row of height and longer lists
		// scroll. For example, 3 items give (7 + 4.6 × 3) × 0.5 = 10.4, so the bounds run from
		// -10.4 to 10.4.
		float finalheight = (startY + height * Mathf.Clamp(items.Count, 1, 6)) * 0.5f;
		
		min.y = -finalheight;
		max.y = finalheight;
		
		layout.SetBounds(min, max);
		layout.Refresh();
		
		Vector3 scrollMin = scroll.GetComponent<tk2dUILayout>().GetMinBounds();
		Vector3 scrollMax = scroll.GetComponent<tk2dUILayout>().GetMaxBounds();
		BoxCollider2D scrollCollider = scroll.GetComponent<BoxCollider2D>();
		// The offset of half the width and minus half the height centers the collider on a box
		// that grows right and down from the scroll view's origin.
		scrollCollider.offset = new Vector2((scrollMax.x-scrollMin.x) * 0.5f, -(scrollMax.y-scrollMin.y) * 0.5f);
		scrollCollider.size = new Vector2(scrollMax.x-scrollMin.x, scrollMax.y-scrollMin.y);
		scroll.ScrollView.VisibleAreaLength = scrollMax.y-scrollMin.y;
		
		// Assigned before ReloadData so the reload's ItemsCount and SetItemAtRow calls see the new
		// list.
		this.items = items;
		scroll.SetScrollToItem(0);
		scroll.ReloadData();
		
		Pop.Show();
	}
	
	public void ButtonClick(LootPopupButton.Action action)
	{
		switch (action) 
		{
			case LootPopupButton.Action.DismissPopup:
				Pop.Hide();
				break;
		}
	}
}
