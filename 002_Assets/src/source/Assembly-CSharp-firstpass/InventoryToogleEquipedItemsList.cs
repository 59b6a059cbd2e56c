/*
 * Table of InventoryToogleEquipedItem records, read and written as JSON. The constructor taking
 * units flattens every unit's EquippedItems, unit by unit and entry by entry, into records holding
 * the entry's slot, its unit's slot and its item id as a string.
 */
using Saga.Common;
using Saga.Database;
using System.ComponentModel;
using System.Runtime.CompilerServices;

[TypeConverter(typeof(JSONTableConverter<InventoryToogleEquipedItemsList, InventoryToogleEquipedItem>))]
public class InventoryToogleEquipedItemsList : DbTable<InventoryToogleEquipedItem>
{
	public InventoryToogleEquipedItemsList()
	{
	}

	public InventoryToogleEquipedItemsList(UnitInfoList units)
	{
		foreach (UnitInfo unit in units)
		{
			foreach (EquippmentInfo eq in unit.EquippedItems)
			{
				base.Add(new InventoryToogleEquipedItem(eq.Slot, unit.Slot, (string) eq.ItemID));
			}
		}
	}
}
