/*
 * Keeps the full inventory list and a filtered list for the chosen category, and feeds the
 * filtered list to a scroll view as rows of five cells. The scroll view gets this data through two
 * delegates that are wired in Start and unwired in OnDestroy. SetItems stores the inventory, then
 * polls every 0.1 s until the unit view reports its equipped item ids; only then is a category
 * first shown. ShowCategory rebuilds the filtered list and redirects to a non-empty category when
 * needed. It also updates the count label and tab buttons, and reloads the scroll view. Update
 * fades an overlay in as the last rows scroll into view.
 */
using System;
using System.Collections.Generic;
using Saga;
using Saga.Common;
using Saga.Database.Entities;
using Saga.Security;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Saga.Database;
using scg = System.Collections.Generic;
using AE;


public class InventoryItemAssambler : MonoBehaviour
{
	public AEScrollViewHandler scrollView;
	public GameObject invItemSample;
	/// <summary>
	/// Holds every item from the last SetItems or AddItem. The private items list holds only the
	/// entries of the current category, and that is the list the scroll view shows.
	/// </summary>
	public InventoryItemInfoList itemsAll = new InventoryItemInfoList();
	InventoryItemInfoList items = new InventoryItemInfoList();
	int itemsPerRow = 1;
	public float itemRowSpacing = 0.375f;
	InventoryButton.Action category = InventoryButton.Action.ShowItemsCategory1;
	/// <summary>
	/// Filled only while the collection category is shown; it maps each sub-item id to the id of
	/// the collection that holds it.
	/// </summary>
	public KeyValueList CollectionSubIds = new KeyValueList();
	public int InventorySize { get; private set; }
	public tk2dSprite fade;
	public TextMeshPro lb_items_count;
	public GameObject lb_no_items;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so other scene objects can reach the live instance.
	/// </summary>
	public static InventoryItemAssambler self;
	void Awake ()
	{
		self = this;
	}

	void Start ()
	{
		prepare_inventory_item ();
	}

	void OnDestroy ()
	{
		self = null;
		scrollView.del_ItemsCount = null;
		scrollView.del_SetItemAtRow = null;
	}

	/// <summary>
	/// Set by InventoryItemsCount when the scroll view asks for its size. It stays 0 until then,
	/// which keeps the fade hidden in Update.
	/// </summary>
	int rowsCount;
	float alpha;
	void Update ()
	{
		// With more than three rows, alpha runs from 0 at the snap position of row rowsCount-3 to
		// 1 at row rowsCount-4, clamped by InverseLerp; for example, 5 rows blend between rows 2
		// and 1. The color is written only when the value changes.
		if (rowsCount > 3) {
			float top = (scrollView.GetMagnetizePositionForRow (rowsCount - 3));
			float bottom = (scrollView.GetMagnetizePositionForRow (rowsCount - 4));
			float cp = scrollView.ContentPosition;
			float t = Mathf.InverseLerp (top, bottom, cp);

			if (alpha != t) {
				alpha = t;
				Color tc = fade.color;
				tc.a = alpha;
				fade.color = tc;
			}
		} else {
			// Three rows or fewer never scroll, so the overlay is kept fully transparent.
			if (fade.color.a != 0) {
				alpha = 0;
				Color tc = fade.color;
				tc.a = alpha;
				fade.color = tc;
			}
		}
	}

	public void EquipItem (string Id)
	{
		InventoryItemInfo item = itemsAll.Find (delegate(InventoryItemInfo obj) {
			return obj.Id.ToString ().Equals (Id);
		});
		// Adds the id to the list that ShowCategory uses to keep equipped gear out of the
		// equipment tab.
		equipedItems.Add (Id);
	}

	public void UnequipItem (string Id)
	{
		InventoryItemInfo item = itemsAll.Find (delegate(InventoryItemInfo obj) {
			return obj.Id.ToString ().Equals (Id);
		});
		equipedItems.Remove (Id);
	}

	public void AddItem (InventoryItemInfo item)
	{
		AE.Utils.print ("AddItem : " + item.ToJSON.ToString ());
		AE.Utils.InventoryItemsAdd (itemsAll, item);
		Refresh ();
	}

	public void BreakItem (string Id)
	{
		foreach (InventoryItemInfo item in itemsAll) {
			if (item.Id.ToString ().Equals (Id)) {
				// Decrements every entry with a matching id; ShowCategory skips any entry whose
				// count reaches zero.
				item.itemCount--;
			}
		}
	}

	public void Clear ()
	{
		category = InventoryButton.Action.ShowItemsCategory1;
		// Leaves the equipped ids unset until the polling started by SetItems fills them again.
		// ShowCategory expects them to be set.
		equipedItems = null;
		CollectionSubIds = new KeyValueList ();
		itemsAll = new InventoryItemInfoList ();
		items = new InventoryItemInfoList ();
	}

	void prepare_inventory_item ()
	{
		// Each scroll-view row holds five cells, and both InventoryItemsCount and
		// InventorySetItemAtRow depend on this width.
		itemsPerRow = 5;
		scrollView.del_ItemsCount = InventoryItemsCount;
		scrollView.del_SetItemAtRow = InventorySetItemAtRow;
	}

	int InventoryItemsCount ()
	{
		// Gives the rows needed for the filtered list, at least 3 and at most 100. For example, 0
		// items give 3 rows, 12 items give ceil(2.4) = 3, and 23 items give 5.
		rowsCount = (items == null) ? 3 : Mathf.Clamp (Mathf.Max (3, Mathf.CeilToInt (items.Count / (float)itemsPerRow)), 3, 100);
		return rowsCount;
	}
	
	void InventorySetItemAtRow (GameObject item, int row)
	{
		for (int i=0; i<itemsPerRow; i++) {
			// Cell i of a row maps to the flat index row*5+i; for example, row 2, cell 3 is index
			// 13. An index past the end of the list gets null, so that cell shows empty.
			int ind = (row * itemsPerRow) + i;
			item.transform.GetChild (i).GetComponent<InventoryItemUI> ().SetItem (((items != null) && (items.Count > ind)) ? items [ind] : null, ind);
		}
	}

	void wait_unit_info ()
	{
		// Called repeatedly through InvokeRepeating from SetItems. A null result means the unit
		// view has no data yet, so the next tick tries again.
		equipedItems = InventoryUnitAssambler.self.GetEquipedItems ();
		
		if (equipedItems != null) {
			// Stops polling once the ids arrive, then shows the remembered category.
			CancelInvoke ("wait_unit_info");
			foreach (string Id in equipedItems) {
				foreach (InventoryItemInfo item in itemsAll) {
					if (item.Id.ToString ().Equals (Id)) {
						break;
					}
				}
			}
			ShowCategory (category);
		}
	}

	public void Refresh ()
	{
		if (itemsAll != null) {
			ShowCategory (category);
		}
	}

	public void SetItems (RequestPlayerInventory.PlayerInventoryResult result)
	{
		InventorySize = result.InventorySize;
		itemsAll = result.items;
		// Showing is deferred to wait_unit_info because ShowCategory reads the equipped ids.
		InvokeRepeating ("wait_unit_info", 0f, 0.1f);
	}

	public void ShowCategory (InventoryButton.Action category)
	{
		this.category = category;
		items.Clear ();
		CollectionSubIds.Clear ();
		// Each flag records whether its tab has at least one item with a positive count. Equipped
		// gear does not count toward the equipment tab, and upgrade materials count toward none.
		bool activeEquip = false;
		bool activeUse = false;
		bool activeCollect = false;
		bool activeMisc = false;
		foreach (InventoryItemInfo item in itemsAll) {
			if (item.itemCount > 0) {
				if (item.itemType == RewardItemType.Equippment && !equipedItems.Contains (item.Id) && !activeEquip) {
					activeEquip = true;
				} else if (item.itemType == RewardItemType.Item && !activeUse) {
					activeUse = true;
				} else if (item.itemType == RewardItemType.Collection && !activeCollect) {
					activeCollect = true;
				} else if (!activeMisc && 
                           item.itemType != RewardItemType.Equippment &&
                           item.itemType != RewardItemType.Item &&
                           item.itemType != RewardItemType.Collection &&
                           item.itemType != RewardItemType.UpgradeMaterial) {
					activeMisc = true;
				}
				if (category == InventoryButton.Action.ShowItemsCategory1 && item.itemType == RewardItemType.Equippment) {
					if (!equipedItems.Contains (item.Id)) {
						items.Add (item);
					}
				} else if (category == InventoryButton.Action.ShowItemsCategory2 && item.itemType == RewardItemType.Item) {
					items.Add (item);
				} else if (category == InventoryButton.Action.ShowItemsCategory3 && item.itemType == RewardItemType.Collection) {
					// Collections are flattened here: every sub-item is mapped to its collection,
					// but only sub-items with a positive count are listed.
					foreach (InventoryItemInfo i in item.items) {
						CollectionSubIds.Add (i.Id, item.Id);
						if (i.itemCount > 0) {
							items.Add (i);
						}
					}
				} else if (category == InventoryButton.Action.ShowItemsCategory4 && 
                           item.itemType != RewardItemType.Equippment &&
                           item.itemType != RewardItemType.Item &&
                           item.itemType != RewardItemType.Collection &&
                           item.itemType != RewardItemType.UpgradeMaterial) {
					items.Add (item);
				}
			}
		}
		// On the equipment tab, when a unit is selected, items the current unit can equip are
		// moved ahead of the rest. Each group keeps its relative order.
		if (category == InventoryButton.Action.ShowItemsCategory1) {
			UnitInfo unit = InventoryUnitAssambler.self.CurrentUnit;
			if (unit != null) {
				EquippmentInfoList armors = unit.EquippedItems;
	            
				List<EquippmentType> allowedTypes = new List<EquippmentType> ();
				for (int i=0; i<armors.Count; i++) {
					if (!allowedTypes.Contains (armors [i].equippmentType)) {
						allowedTypes.Add (armors [i].equippmentType);
					}
				}
	            
				InventoryItemInfoList allowed = new InventoryItemInfoList ();
				InventoryItemInfoList rejected = new InventoryItemInfoList ();
				foreach (InventoryItemInfo item in items) {
					if (InventoryItemUI.CanEquipOnCurrentUnit (item)) {
						allowed.Add (item);
					} else {
						rejected.Add (item);
					}
				}
				items.Clear ();
				items.AddRange (allowed);
				items.AddRange (rejected);
			}
		}
		// An empty tab switches to the first tab that has items, in the order equipment, use,
		// collection, misc, and returns. If every tab is empty, it falls through to the empty
		// state.
		if (ItemsCountOnActiveCategory == 0) {
			if (activeEquip) {
				SceneInventory.self.ButtonClick (InventoryButton.Action.ShowItemsCategory1);
				return;
			} else if (activeUse) {
				SceneInventory.self.ButtonClick (InventoryButton.Action.ShowItemsCategory2);
				return;
			} else if (activeCollect) {
				SceneInventory.self.ButtonClick (InventoryButton.Action.ShowItemsCategory3);
				return;
			} else if (activeMisc) {
				SceneInventory.self.ButtonClick (InventoryButton.Action.ShowItemsCategory4);
				return;
			}
		}
		if (ItemsCountOnActiveCategory == 0) {
			// Nothing can be selected, so the selection index is reset.
			InventoryItemUI.SelectedIndex = -1;
		}
		int count = AE.Utils.InventoryItemsCount (itemsAll, InventoryUnitAssambler.self.party.units);
		// Shows the item count over the total capacity, with the count in red once it exceeds
		// InventorySize; for example, 42 of 40 shows the 42 in red.
		lb_items_count.text = (count <= InventorySize ? count.ToString () : ("<#FF0000>" + count + "</color>")) + "<#FF9300>/</color>" + InventorySize;
		// When no tab has anything, the no-items label replaces the scroll view and the unit info
		// panel is hidden.
		if (!activeEquip && !activeUse && !activeCollect && !activeMisc) {
			SceneInventory.self.ShowCurrentUnitInfo (false);
			lb_no_items.SetActive (true);
			if (scrollView.gameObject.activeSelf) {
				scrollView.gameObject.SetActive (false);
			}
		} else {
			lb_no_items.SetActive (false);
			if (!scrollView.gameObject.activeSelf) {
				scrollView.gameObject.SetActive (true);
			}
			scrollView.ReloadData ();
		}
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory1).Active = activeEquip;
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory2).Active = activeUse;
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory4).Active = activeMisc;
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory1).Highlighted = category == InventoryButton.Action.ShowItemsCategory1;
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory2).Highlighted = category == InventoryButton.Action.ShowItemsCategory2;
		InventoryButton.GetButtonByAction (InventoryButton.Action.ShowItemsCategory4).Highlighted = category == InventoryButton.Action.ShowItemsCategory4;
	}

	public int ItemsCountOnActiveCategory {
		get {
			return items.Count;
		}
	}

	List<string> equipedItems;

	public InventoryItemInfo FindItemByID (string Id)
	{
		// Null or empty ids match nothing; otherwise the first entry whose Id value equals the
		// string is returned.
		if (Id == null || Id.Length == 0) {
			return null;
		}
		foreach (InventoryItemInfo item in itemsAll) {
			SafeString itemID = item.Id;
			if (itemID.Value.Equals (Id)) {
				return item;
			}
		}
		return null;
	}

	public InventoryItemInfo FindItemByItemID (string itemID)
	{
		// Matches on itemID rather than Id, and returns the first hit or null.
		if (itemID == null) {
			return null;
		}
		foreach (InventoryItemInfo item in itemsAll) {
			if (item.itemID.Equals (itemID)) {
				return item;
			}
		}
		return null;
	}
}
