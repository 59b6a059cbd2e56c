/*
 * Drives the scrolling squad strip of the inventory. The party's units repeat amplifier times as
 * scroll rows, so the strip appears to loop, and selected keeps the raw row while CurrentIndex and
 * CurrentUnit fold it back to a unit by modulo. The scroll callbacks are wired on the first layout
 * reshape, after which ReloadData fills rows through ItemsCount and SetItemForRow. MagnetizedAtRow
 * moves the selection and refreshes the dependent panels when scrolling settles. The class also
 * lists equipped item ids, applies item use to the current unit and recalculates stats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryUnitAssambler : MonoBehaviour
{
	//-----
	public AEScrollViewHandler scrollSquad;
	[HideInInspector] public RequestPlayerParty.PlayerPartyResult party;
	//-----
	public static InventoryUnitAssambler self;
	//-----
	private tk2dUILayout parentLayout;
	private bool unitsReceived;
	private int selected;
	/// <summary>
	/// Rows per unit in the looping strip. SetUnitsAndBattleSlots sets it to 1 when the party has
	/// at most one unit, and because the new value comes from the current one it then stays 1 for
	/// later parties.
	/// </summary>
	private int amplifier = 100;
	//-----
	public bool UnitsReceived { get { return unitsReceived; } }
	//-----
	public int CurrentIndex
	{ get { return selected % (party != null? party.units.Count : 1); } }
	//-----
	public UnitInfo CurrentUnit
	{
		get
		{
			return this.party != null && this.CurrentIndex >= 0 && this.CurrentIndex < party.units.Count ? party.units[CurrentIndex] : null;
		}
	}
	
	//----
	void Awake()
	{
		self = this;
		// Row extent follows the screen aspect ratio: a 16:9 screen gives 1.78 × 40.96 × 0.5 ≈
		// 36.4.
		this.scrollSquad.itemExtend = ((float)Screen.width / (float)Screen.height) * 40.96f * 0.5f;
		this.scrollSquad.rowSpacing = 0;
		this.parentLayout = transform.parent.GetComponent<tk2dUILayout>();
		this.parentLayout.OnReshape += this.reshape;
	}
	
	void OnDestroy()
	{
		self = null;
	}
	
	void reshape(Vector3 v1, Vector3 v2)
	{
		// Unsubscribing first makes this setup run only on the first reshape.
		this.parentLayout.OnReshape -= this.reshape;
		this.scrollSquad.ScrollView.VisibleAreaLength -= 0.1f;
		this.scrollSquad.del_ItemsCount = ItemsCount;
		this.scrollSquad.del_SetItemAtRow = SetItemForRow;
		this.scrollSquad.del_MagnetizedAtRow = MagnetizedAtRow;
		// The delegates must be set before ReloadData, which calls them.
		this.scrollSquad.ReloadData();
	}
	
	private int ItemsCount()
	{
		// One placeholder row without a party; otherwise, for example, 3 units × 100 gives 300
		// rows.
		return party == null? 1 : party.units.Count * this.amplifier;
	}
	
	private void SetItemForRow(GameObject obj, int index)
	{
		// Single covers no party or fewer than two units; otherwise only the very first and very
		// last of all repeated rows count as First and Last.
		var ii = party == null || party.units.Count < 2? InventoryUnitUI.ItemIndex.Single 
		: index == 0? InventoryUnitUI.ItemIndex.First
		: index == this.amplifier * party.units.Count - 1? InventoryUnitUI.ItemIndex.Last
		: InventoryUnitUI.ItemIndex.Intermediary;
		obj.GetComponent<InventoryUnitUI>().SetUnit(
						party != null? party.units[index % party.units.Count] : null,
						ii,
						party != null? index % party.units.Count : 0
					);
	}

	private void MagnetizedAtRow(int row)
	{
		// Does nothing without a party, without a units list, or when the current index is out of
		// range.
		if(this.party != null && this.party.units != null && AE.Mathg.Between(InventoryUnitAssambler.self.CurrentIndex, 0, this.party.units.Count - 1))
		{
			// The previous unit's highlight of equipable slots is turned off before the selection
			// moves to the new row.
			var oldUnit = InventoryUnitUI.FindByIndex(this.selected);
			if(oldUnit != null)
				oldUnit.ToogleVisibleEquipableSlots(false, Saga.Common.EquippmentType.NA);
			
			this.selected = row;
			// In category 1 the item grid's equipability depends on the current unit, so the grid
			// is rebuilt and the item selection cleared.
			if(SceneInventory.self.itemsCategory == InventoryButton.Action.ShowItemsCategory1)
			{
				InventoryItemAssambler.self.Refresh();
				InventoryItemUI.SelectedIndex = -1;
			}
			if(SceneInventory.self.unitInfoBox.Visible)
				SceneInventory.self.ShowCurrentUnitInfo(SceneInventory.self.unitInfoBox.ShowsDesc);
		}
	}
	//-----
	public void SetUnitsAndBattleSlots(RequestPlayerParty.PlayerPartyResult party)
	{
		this.party = party;
		this.amplifier = this.party.units.Count > 1? this.amplifier : 1;
		this.RecalcStats();
		scrollSquad.ReloadData();
		// Starts in the middle of the repeated rows so the strip can scroll either way: with 3
		// units and 300 rows it starts at row 150, and 150 % 3 = 0 picks the first unit.
		scrollSquad.SetScrollToItem(this.party.units.Count * 50);
	}
	//-----
	public void RecalcStats()
	{
		// Requires party to be set, since its units and actions are passed on.
		BattleHandlerGenerator.self.BattleCalc.calcStats(party.units, party.Actions);
	}
	//-----
	public void Refresh()
	{
		scrollSquad.ReloadData();
	}
	//-----
	public void Clear()
	{
		party = null;
	}
	//-----
	public void ShowUnit(bool prevOrNext) //true = prev, false = next
	{
		// Moves one row. Because rows map to units by modulo, stepping back from row 150 with 3
		// units reaches row 149, which is the third unit.
		scrollSquad.SetScrollPositionAtRowAnimated(
			prevOrNext? selected - 1 : selected + 1
		);
	}
	//-----
	public List<string> GetEquipedItems()
	{
		// Requires party to be non-null. Returns null only when its units list is null; otherwise
		// it returns the non-empty item ids of all units, in unit order and then slot order.
		if(party.units != null)
		{
			var ret = new List<string>();
			foreach(var unit in party.units)
				foreach(var equip in unit.EquippedItems)
					if(equip.ItemID.ToString() != null)
					if(equip.ItemID.ToString().Length > 0)
						ret.Add(equip.ItemID.ToString());
			return ret;
		}
		return null;
	}
	//----
	public void UnitUseItem(InventoryItemInfo item)
	{
		SceneInventory.self.hasUsedItem = true;
		// Counts uses per item id: the first use adds an entry of 1 and later uses increment it.
		if(SceneInventory.self.usedItems.ContainsKey(item.Id))
			SceneInventory.self.usedItems[item.Id]++;
		else
			SceneInventory.self.usedItems.Add(item.Id, 1);
		// The stack count drops before the grid refresh, so the grid shows the new size; the
		// item's effect is then applied to the current unit's slot.
		item.itemCount--;
		InventoryItemAssambler.self.Refresh();
		BattleHandlerGenerator.self.BattleCalc.consumeItem(this.CurrentUnit.Slot, item);
	}
}
