/*
 * Links inventory cells and unit equipment slots as drag-and-drop partners, and turns a finished
 * drag into an equip or unequip call on the scene. On Awake each instance registers in one of two
 * static lists and adds every instance of the other kind as a mutual target, so either Awake order
 * gives the same links. The dragged instance is kept in a shared static field.
 */
using Saga.Common;
using UnityEngine;
using TMPro;
using System;
using AE;
using System.Collections.Generic;
using System.Linq;


public class InventoryItemDragnDrop : AEDragnDropItem
{
	public bool isInventoryItem;
	InventoryUnitSlot itemEquipSlot;
	InventoryItemUI itemInventory;
	static InventoryItemDragnDrop source;
	SpriteRenderer dragSprite;

	private static List<AEDragnDropItem> eqDnd = new List<AEDragnDropItem> ();
	private static List<AEDragnDropItem> invDnd = new List<AEDragnDropItem> ();

	protected override void Awake ()
	{
		base.Awake ();
		dragSprite = dragItem.GetComponent<SpriteRenderer> ();
		// Links are made in both directions because instances created earlier never see the ones
		// created later.
		if (isInventoryItem) {
			invDnd.Add (this);
			itemInventory = GetComponent<InventoryItemUI> ();
			foreach (AEDragnDropItem item in eqDnd) {
				if (!targets.Contains (item)) {
					targets.Add (item);
				}
				if (!item.targets.Contains (this)) {
					item.targets.Add (this);
				}
			}
		} else {
			eqDnd.Add (this);
			itemEquipSlot = GetComponent<InventoryUnitSlot> ();
			foreach (AEDragnDropItem item in invDnd) {
				if (!targets.Contains (item)) {
					targets.Add (item);
				}
				if (!item.targets.Contains (this)) {
					item.targets.Add (this);
				}
			}
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		// Destroying any instance empties both shared lists and the source, so the next set of
		// cells starts from nothing.
		if (eqDnd.Count != 0) {
			eqDnd.Clear ();
		}
		if (invDnd.Count != 0) {
			invDnd.Clear ();
		}
		if (source != null) {
			source = null;
		}
	}

	protected override void DragStart ()
	{
		base.DragStart ();
		if (isInventoryItem) {
			// Empty cells and empty slots cannot be dragged.
			if (!itemInventory.HasItem) {
				CancelDrag ();
				return;
			}
			source = this;
			itemInventory.AutoSelect ();
			itemInventory.icon.gameObject.SetActive (false);
			// Reveals the current unit's slots that match the dragged item's equipment type.
			InventoryUnitUI.FindByIndex (InventoryUnitAssambler.self.CurrentIndex).ToogleVisibleEquipableSlots (true, itemInventory.EquipType);
			AE.Utils.SetSplitSprite (dragSprite, AE.Utils.GetSpriteIconByItemType (itemInventory.Item));
		} else {
			if (!itemEquipSlot.HasItem) {
				CancelDrag ();
				return;
			}
			source = this;
			itemEquipSlot.icon.gameObject.SetActive (false);
			// Dragging from a slot switches to the equipment tab, so the item has a list to land
			// in.
			if (SceneInventory.self.itemsCategory != InventoryButton.Action.ShowItemsCategory1) {
				SceneInventory.self.ButtonClick (InventoryButton.Action.ShowItemsCategory1);
			}
			AE.Utils.SetSplitSprite (dragSprite, AE.Utils.GetSpriteIconByItemType (itemEquipSlot.item));
		}
	}

	protected override void DragRange (bool inOrOut)
	{
		base.DragRange (inOrOut);
		if (isInventoryItem) {
			if (source.itemEquipSlot.EquipType == itemInventory.EquipType) {
			}
		} else {
		}
	}

	protected override void DragEnd (bool isSource)
	{
		base.DragEnd (isSource);
		if (isInventoryItem) {
			itemInventory.icon.gameObject.SetActive (true);
		} else {
			itemEquipSlot.icon.gameObject.SetActive (true);
		}
		// Only the drag origin acts: a cell equips its item onto the target slot, and a slot
		// unequips its item. Icons are restored first on both ends.
		if (isSource) {
			InventoryItemDragnDrop target = (TargetItem as InventoryItemDragnDrop);
			if (isInventoryItem) {
				SceneInventory.self.EquipItem (itemInventory, target.itemEquipSlot);
			} else {
				SceneInventory.self.UnequipItem (itemEquipSlot);
			}
		}
	}

	protected override void DragCancel ()
	{
		base.DragCancel ();
		if (isInventoryItem) {
			itemInventory.icon.gameObject.SetActive (true);
		} else {
			itemEquipSlot.icon.gameObject.SetActive (true);
		}
	}
}
