/*
 * Shows one equipment slot of a unit view, either as an empty-slot placeholder or as the equipped
 * item's icon with its rarity. SetItem binds an EquippmentInfo and resolves its item id through
 * InventoryItemAssambler. EquipItem and UnEquipItem rewrite that info's item id and actions, then
 * bind it again. Slots stay in a static list from Awake until OnDestroy, so FindByIndex and
 * FindByItemID also see inactive slots. Slot selection is exclusive with item-cell selection, and
 * selecting a slot pushes its item into the info box.
 */
using AE;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Security;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryUnitSlot : AE.Button
{
	public tk2dSprite icon_slot;
	public SpriteRenderer icon;
	public tk2dSprite icon_rarity;
	public GameObject fg_selected;
	/// <summary>
	/// Nearest InventoryUnitUI among the slot's ancestors, found in Awake.
	/// </summary>
	private InventoryUnitUI unitUI;
	private tk2dBaseSprite bg;
	private MaterialSwitcher cdh1;
	private MaterialSwitcher cdh2;
	//-----
	private EquippmentInfo equipInfo;
	private int index;
	/// <summary>
	/// True only when the bound item id resolves to an inventory item.
	/// </summary>
	public bool hasItem;
	public Saga.Common.EquippmentType equipType;
	private static List<InventoryUnitSlot> list = new List<InventoryUnitSlot>();
	/// <summary>
	/// -1 means no slot is selected; each slot's Awake resets it to -1.
	/// </summary>
	private static int selectedIndex = -1;
	//-----
	public InventoryItemInfo item { get; private set; }
	//----
	public int Index { get { return index; } }
	//-----
	public static int SelectedIndex
	{
		get { return InventoryUnitSlot.selectedIndex; }
		set
		{
			if(InventoryItemUI.SelectedIndex != -1)
				InventoryItemUI.SelectedIndex = -1;
			
			// Old and new slots are found before the value changes, so their redraws read the new
			// selection.
			var oldi = FindByIndex(InventoryUnitSlot.selectedIndex);
			var newi = FindByIndex(value);
			
			InventoryUnitSlot.selectedIndex = value;
			if(oldi) oldi.ToogleSelected();
			if(newi) newi.ToogleSelected();
		}
	}
	//-----
	public static InventoryUnitSlot FindByIndex(int index)
	{
		foreach(var slot in list)
		{
			if(slot.index == index)
				return slot;
		}
		return null;
	}
	//-----
	public static InventoryUnitSlot FindByItemID(string id)
	{
		// Returns the first registered slot whose equipment entry has an item id string equal to
		// id, or null.
		foreach(var slot in list)
		{
			SafeString s = slot.equipInfo.ItemID;
			if(s.ToString().Equals(id))
				return slot;
		}
		return null;
	}
	//-----
	public bool HasItem
	{
		get { return this.hasItem; }
	}
	//-----
	public Saga.Common.EquippmentType EquipType
	{
		get { return this.equipType; }
	}
	//-----
	public Saga.Common.EquippmentSlot EquipmentSlot
	{
		get { return this.equipInfo.Slot; }
	}
	//-----
	public EquippmentInfo EquipmentInfo
	{
		get { return this.equipInfo; }
	}
	//-----
	public InventoryUnitUI UnitItem
	{
		get { return this.unitUI; }
	}
	//-----
	public bool IsSelected
	{ 
		get { return SelectedIndex == this.index; }
	}
	//-----
	public string IconString
	{
		get { return this.item.icon; }
	}
	//-----
	protected override void Awake()
	{
		base.Awake();
		if(selectedIndex != -1)
			selectedIndex = -1;
		list.Add(this);
		//----
		for(Transform p = trans.parent; unitUI == null && p != null; p = p.parent)
		{
			unitUI = p.GetComponent<InventoryUnitUI>();
		}
		//----
		bg = GetComponent<tk2dSlicedSprite>();
		// Both icons stay hidden until SetItem decides what to show.
		this.icon_rarity.GetComponent<Renderer>().enabled = false;
		this.icon_slot.GetComponent<Renderer>().enabled = false;
		// Glow switches the materials on both the slot and its placeholder icon through these two
		// components.
		cdh1 = GetComponent<MaterialSwitcher>();
		cdh2 = icon_slot.GetComponent<MaterialSwitcher>();
	}
	//-----
	protected override void OnDestroy()
	{
		base.OnDestroy();
		list.Remove(this);
	}
	//-----
	protected override void OnClick()
	{
		base.OnClick();
		if(this.HasItem)
		{
			// Setting SelectedIndex clears item selection and redraws the old and new slots. The
			// extra ToogleSelected and ShowItemInfo calls push this slot's item into the info box
			// again.
			InventoryUnitSlot.SelectedIndex = index;
			ToogleSelected();
			SceneInventory.self.itemInfoBox.ShowItemInfo(InventoryItemAssambler.self.FindItemByID(this.equipInfo.ItemID.ToString()), this);
			// Turns off the unit's highlight of slots that accept an item, since a slot is now
			// selected rather than an item.
			this.unitUI.ToogleVisibleEquipableSlots(false, Saga.Common.EquippmentType.NA);
		}
	}
	//-----
	protected override void OnDoubleClick()
	{
		base.OnDoubleClick();
		OnClick();
		// OnClick has just selected this slot whenever it holds an item, so a double click
		// unequips it, and the unit info panel, if open, is redrawn without descriptions.
		if(this.HasItem && InventoryUnitSlot.SelectedIndex == this.index)
		{
			SceneInventory.self.UnequipItem(this);
			if(SceneInventory.self.unitInfoBox.Visible)
				SceneInventory.self.ShowCurrentUnitInfo(false);
		}
	}
	//-----
	private void ToogleSelected()
	{
		var selected = index == InventoryUnitSlot.SelectedIndex;
		
		this.Select(selected);
	}
	//-----
	public void SetItem(EquippmentInfo equipInfo, int index)
	{
		this.equipInfo = equipInfo;
		this.index = index;
		this.equipType = equipInfo.equippmentType;
		// An id that matches no inventory item leaves hasItem false, so the slot is shown as
		// empty.
		this.item = InventoryItemAssambler.self.FindItemByID(equipInfo.ItemID.Value);
		this.hasItem = (this.item != null);
		this.icon_slot.SetSprite(equipInfo.equippmentType.ToString().ToLower());
		// The placeholder appears only for an empty slot with a real equipment type, and its
		// sprite name is the lowercase type name.
		this.icon_slot.GetComponent<Renderer>().enabled = this.equipType != Saga.Common.EquippmentType.NA && !this.hasItem;
		this.icon_rarity.GetComponent<Renderer>().enabled = this.hasItem;
		//invisible if no item
		this.icon.enabled = this.hasItem;
		
		if(this.hasItem)
		{
			AE.Utils.SetSplitSprite(this.icon, AE.Utils.GetSpriteIconByItemType(item));
			// The rarity icon appears only for an item whose rarity is not NA.
			if(this.item.rarity != Saga.Common.Rarity.NA)
			{
				this.icon_rarity.GetComponent<Renderer>().enabled = true;
				this.icon_rarity.SetSprite(R.RarityString[item.rarity]);
			}
			else
			{
				this.icon_rarity.GetComponent<Renderer>().enabled = false;
			}
		}
		
		ToogleSelected();
	}
	//-----
	public void EquipItem(InventoryItemInfo item)
	{
		this.equipInfo.ItemID = item.Id.ToString(); //es un cacho de string!
		this.equipInfo.Actions = item.equippmentInfo.Actions;
		// SetItem is re-run with the same index, so the icons, rarity and selection redraw from
		// the updated info.
		this.SetItem(equipInfo, index);
	}
	//----
	public void UnEquipItem()
	{
		// Clears the id and actions; SetItem then shows the empty state whenever no item matches
		// the cleared id.
		this.equipInfo.ItemID = (string) null;
		this.equipInfo.Actions = new ActionList();
		this.SetItem(equipInfo, index);
	}
	//----
	public void Select(bool select)
	{
		if(select)
		{
			fg_selected.SetActive(true);
			// Selecting also pushes the item into the info box, so every redraw of a selected slot
			// refreshes it.
			ShowItemInfo();
		}
		else
		{
			fg_selected.SetActive(false);
		}
	}
	//-----
	public void Glow(bool glow)
	{
		cdh1.Switch(glow);
		cdh2.Switch(glow);
		// In Unity, icon.material gives this renderer its own material instance, so the multiplier
		// (2 while glowing, 1 otherwise) affects only this icon.
		this.icon.material.SetFloat("_Multiplier", glow? 2 : 1);
	}
	//-----
	private void ShowItemInfo()
	{
		SceneInventory.self.itemInfoBox.ShowItemInfo(
			InventoryItemAssambler.self.FindItemByID(this.equipInfo.ItemID.ToString()),
			this
		);
	}
}
