/*
 * Works out the equipment changes between two snapshots of all units. GetInitial and GetFinal each
 * build one record per equipped entry of every unit. PrepareLists must run after both: it removes
 * from the final list each record matching an initial one in equipment slot, unit slot and item
 * id, then sorts the rest into EquipItems or UnequipItems by whether the item id is empty. A slot
 * that went from "a" to "" ends up in UnequipItems, while one that went from "a" to "b" ends up
 * only in EquipItems.
 */
using Saga.Common;
using Saga.Database;
using System.ComponentModel;
using System.Runtime.CompilerServices;

[TypeConverter(typeof(JSONClassConverter<InventoryToogleEquipedItems>))]
public class InventoryToogleEquipedItems : DbBase
{
	private InventoryToogleEquipedItemsList list_ini;
	private InventoryToogleEquipedItemsList list_fin;

	public InventoryToogleEquipedItems()
	{
		// Both output lists start empty and are only ever added to here, so a second PrepareLists
		// call appends its results again.
		this.EquipItems = new InventoryToogleEquipedItemsList();
		this.UnequipItems = new InventoryToogleEquipedItemsList();
	}

	public void GetFinal(UnitInfoList units)
	{
		this.list_fin = new InventoryToogleEquipedItemsList(units);
	}

	public void GetInitial(UnitInfoList units)
	{
		this.list_ini = new InventoryToogleEquipedItemsList(units);
	}

	public void PrepareLists()
	{
		foreach (InventoryToogleEquipedItem item in this.list_ini)
		{
			// Removal changes list_fin in place, leaving only records that have no identical
			// initial record.
			this.list_fin.RemoveAll(delegate (InventoryToogleEquipedItem obj) {
				return (item.EquipmentSlot == obj.EquipmentSlot) && ((item.UnitSlot == obj.UnitSlot) && (item.ItemID == obj.ItemID));
			});
		}
		foreach (InventoryToogleEquipedItem item in this.list_fin)
		{
			// An empty item id means the slot ended up empty, so the record goes to UnequipItems.
			if (item.ItemID.Length == 0)
			{
				this.UnequipItems.Add(item);
			}
			else
			{
				this.EquipItems.Add(item);
			}
		}
	}

	[Db("eitems")]
	public InventoryToogleEquipedItemsList EquipItems { get; set; }

	[Db("uitems")]
	public InventoryToogleEquipedItemsList UnequipItems { get; set; }
}
