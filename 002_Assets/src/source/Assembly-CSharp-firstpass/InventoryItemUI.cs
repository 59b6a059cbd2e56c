/*
 * Shows one inventory grid cell. SetItem fills the icon, rarity, stack count and equip markers
 * from an InventoryItemInfo. A click sends the item to the info box or the collection panel, and a
 * double click can put it straight into a unit slot. Every enabled cell sits in a static list, so
 * the static SelectedIndex can find the old and new cell by index and redraw both. Item selection
 * and InventoryUnitSlot selection are exclusive, because setting either one resets the other to
 * -1. The new-item badge replaces the selection frame until a click removes the item from
 * NewEquipmentManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class InventoryItemUI : AE.Button
{
	//----
	public SpriteRenderer icon;
	public tk2dSlicedSprite bg;
	public TextMeshPro quantity;
	public tk2dBaseSprite rarity;
	public GameObject icon_selected;
	public GameObject icon_new_item;
	public GameObject icon_equiped;
	public GameObject icon_none_equiped;
	public tk2dBaseSprite bg_dark;
	public tk2dBaseSprite glow;
	//----
	private InventoryItemInfo item;
	
	/// <summary>
	/// ShowEquipability maps each value to which marker icon is shown and which drag direction the
	/// cell gets.
	/// </summary>
	public enum Equipability { Equiped, Equipable, NonEquipable, NotEquipment }
	public Equipability Equipable { get; private set; }
	//----
	private int index = -1;
	private InventoryItemDragnDrop dnd;
	/// <summary>
	/// Shared by all cells, where -1 means no item cell is selected, and each cell's Awake resets
	/// it to -1.
	/// </summary>
	private static int selectedIndex;
	private bool hasItem;
	private Saga.Common.EquippmentType equipType;
	/// <summary>
	/// True only while OnClick runs from AutoSelect, because OnClick sets it back to false at its
	/// end.
	/// </summary>
	private bool autoclicked;
	/// <summary>
	/// Holds only enabled cells, since OnEnable adds and OnDisable removes, so a hidden cell is
	/// never found or redrawn.
	/// </summary>
	private static List<InventoryItemUI> list = new List<InventoryItemUI>();
	//----
	public InventoryItemUI()
	{
	}
	//----
	public static int SelectedIndex
	{
		get { return InventoryItemUI.selectedIndex; }
		set
		{
			if(InventoryUnitSlot.SelectedIndex != -1)
				InventoryUnitSlot.SelectedIndex = -1;
			
			// Both cells are looked up before the static value changes and redrawn after it, so
			// each ToogleSelected reads the new selection: the old cell loses its frame and the
			// new one gains it.
			var oldi = FindByIndex(InventoryItemUI.selectedIndex);
			var newi = FindByIndex(value);
			
			InventoryItemUI.selectedIndex = value;
			// The info box is cleared only when neither an item cell nor a unit slot remains
			// selected.
			if(InventoryItemUI.SelectedIndex == -1 && InventoryUnitSlot.SelectedIndex == -1)
				SceneInventory.self.itemInfoBox.Clear();
			if(oldi)
				oldi.ToogleSelected();
			if(newi)
				newi.ToogleSelected();
		}
	}
	//----
	public static InventoryItemUI FindByIndex(int index)
	{
		// Linear scan that returns the first registered cell with a matching index, or null.
		foreach(var slot in list)
		{
			if(slot.index == index)
				return slot;
		}
		return null;
	}
	//----
	public InventoryItemInfo Item
	{
		get { return this.item; }
	}
	//----
	public bool HasItem
	{
		get { return this.hasItem; }
	}
	//----
	public Saga.Common.EquippmentType EquipType
	{
		get { return this.equipType; }
	}
	//----
	protected override void Awake()
	{
		base.Awake();
		dnd = GetComponent<InventoryItemDragnDrop>();
		InventoryItemUI.selectedIndex = -1;
		this.glow.gameObject.SetActive(false);
		icon_new_item.GetComponent<SelectedItemEffect>().activateOnEnable = true;
	}
	//----
	protected override void OnEnable()
	{
		base.OnEnable();
		list.Add(this);
	}
	//----
	protected override void OnDisable()
	{
		base.OnDisable();
		list.Remove(this);
	}
	//----
	protected override void OnClick()
	{
		base.OnClick();
		if(hasItem)
		{
			// Setting the static property already redraws this cell while its item may still be
			// listed as new.
			InventoryItemUI.SelectedIndex = this.index; //inventory item selected changed
			//------------------
			if(NewEquipmentManager.Instance.ContainsItem(this.item))
			{
				// Once the id has left NewEquipmentManager, this second redraw hides the new badge
				// and shows the selection frame that the first redraw suppressed.
				NewEquipmentManager.Instance.RemoveEqupimentIDs(new string[]{this.item.Id});
				this.ToogleSelected();
			}
			//------------------
			if(SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory3)
			{
				// In the collection category the item's id is mapped through CollectionSubIds to
				// another id, and that item is shown in the collection panel instead of the info
				// box.
				InventoryCollectionItemInfo.self.ShowItem(InventoryItemAssambler.self.FindItemByID(InventoryItemAssambler.self.CollectionSubIds[this.item.Id]));
			}
			else
			{
				if(SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory1)
				{
					// In category 1 the current unit's slots that accept this equipment type are
					// highlighted.
					var unit = InventoryUnitUI.FindByIndex(InventoryUnitAssambler.self.CurrentIndex);
					if(unit != null && this.item.equippmentInfo != null)
						unit.ToogleVisibleEquipableSlots(true, this.item.equippmentInfo.equippmentType);
				}
				SceneInventory.self.itemInfoBox.ShowItemInfo(this.item);
			}
		}
		autoclicked = false;
	}
	//----
	protected override void OnDoubleClick()
	{
		base.OnDoubleClick();
		// The click logic runs first, so the item is selected and shown before any equip.
		OnClick();
		if(item != null && SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory1)
		{
			InventoryUnitSlot slot = null;
			// Auto-equips only when the current unit has exactly one slot of the item's type,
			// which CountSlotsOfEquipType returns in slot; with zero or several matching slots the
			// double click only selects.
			if (this.Equipable == Equipability.Equipable && InventoryUnitUI.FindByIndex(InventoryUnitAssambler.self.CurrentIndex).CountSlotsOfEquipType(item.equippmentInfo.equippmentType, out slot) == 1)
				SceneInventory.self.EquipItem(this, slot);
		}
	}
	//----
	public void SetItem(InventoryItemInfo item, int index)
	{
		this.item = item;
		this.index = index;
		this.allowDoubleClick = (SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory1); //there is no usage of items nor equipping in equips from other places
		var pos = this.icon_new_item.transform.localPosition;
		// The badge's z is shifted by 0.015 per index, so index 4 moves it by -0.06. The shift is
		// added to the current position, so each call adds it again.
		pos.z -= 0.015f * index;
		this.icon_new_item.transform.localPosition = pos;
		
		// Reset to NA first, so empty and non-equipment cells report no equipment type.
		this.equipType = Saga.Common.EquippmentType.NA;
		this.hasItem = (item != null);
		
		if(hasItem)
		{
			icon.enabled = true;
			bg_dark.GetComponent<Renderer>().enabled = true;
			
			AE.Utils.SetSplitSprite(icon, AE.Utils.GetSpriteIconByItemType(item));
			
			AE.Utils.SetRarity(rarity, item.itemType, item.rarity);
			
			// Equipment never shows a count, and stacks show one only from 2 up: a count of 1
			// gives an empty label and a count of 7 gives "7".
			quantity.text = item.itemType == Saga.Common.RewardItemType.EQUIPPMENT || item.itemCount < 2? string.Empty : item.itemCount.ToString();
				
			if(item.itemType == Saga.Common.RewardItemType.EQUIPPMENT)
			{
				this.equipType = item.equippmentInfo.equippmentType;
				// Equipable means the item passes CanEquipOnCurrentUnit for the unit now shown;
				// otherwise the non-equipable marker appears.
				ShowEquipability(CanEquipOnCurrentUnit(this.item)? Equipability.Equipable : Equipability.NonEquipable);
			}
			else
			{
				ShowEquipability(Equipability.NotEquipment);
			}
		}		
		else
		{
			ShowEquipability(Equipability.NotEquipment);
			icon.enabled = false;
			bg_dark.GetComponent<Renderer>().enabled = false;
			rarity.gameObject.SetActive(false);
			quantity.text = string.Empty;
		}
		
		// Redraws the selection and new-item state for the item just bound.
		ToogleSelected();
	}
	//----
	public void AutoSelect()
	{
		autoclicked = true;
		OnClick();
	}
	//----
	private void ShowEquipability(Equipability e)
	{
		this.Equipable = e;
		
		switch(e)
		{
		case Equipability.Equipable: //si:equipable y noseequipa
		case Equipability.NotEquipment: //no:no es equipment
			this.icon_equiped.SetActive(false);
			this.icon_none_equiped.SetActive(false);
			// In category 1 the item can be dragged both ways; in other categories it can only be
			// sent.
			this.dnd.dragDir = (SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory1)? AEDragnDropItem.DragDir.Bi: AEDragnDropItem.DragDir.Send;
			break;
		
		case Equipability.Equiped: //si:equipable y equipado
			this.icon_equiped.SetActive(true);
			this.icon_none_equiped.SetActive(false);
			this.dnd.dragDir = AEDragnDropItem.DragDir.Receive;
			break;
		
		case Equipability.NonEquipable: //no:equipable
			this.icon_equiped.SetActive(false);
			this.icon_none_equiped.SetActive(true);
			this.dnd.dragDir = AEDragnDropItem.DragDir.Receive;
			break;
		}
	}
	//----
	private void ToogleSelected()
	{
		// A cell still listed as new shows the badge and never the frame, even when it is
		// selected.
		var selected = index == InventoryItemUI.SelectedIndex;
		if(this.hasItem && NewEquipmentManager.Instance.ContainsID(this.item.Id))
		{
			this.icon_new_item.SetActive(true);
			this.icon_selected.GetComponent<Renderer>().enabled = false;
		}
		else
		{
			this.icon_selected.GetComponent<Renderer>().enabled = selected;
			this.icon_new_item.SetActive(false);
		}
	}
	//----
	public static bool CanEquipOnCurrentUnit(InventoryItemInfo item)
	{
		// Checks run in order. Non-equipment fails first. An exclusive item then fails for any
		// other character id, and a null or empty id means the item is not exclusive. Finally the
		// item fits only if some entry in the current unit's EquippedItems has the same equipment
		// type.
		if(item.itemType != Saga.Common.RewardItemType.EQUIPPMENT)
			return false;
		
		//Character exclusive
		if(item.equippmentInfo.exclusiveCharacterId != null && item.equippmentInfo.exclusiveCharacterId.Length > 0 && !item.equippmentInfo.exclusiveCharacterId.Equals(InventoryUnitAssambler.self.CurrentUnit.CharacterID))
			return false;
			
		//Can be used by unit
		foreach(var equip in InventoryUnitAssambler.self.CurrentUnit.EquippedItems)
			if(equip.equippmentType == item.equippmentInfo.equippmentType)
				return true;
		return false;
	}
}
