/*
 * One equipment-slot record naming the equipment slot, the unit slot and the item id it holds. The
 * Db attributes give its keys as eslot, uslot and itemID, and the type converter reads and writes
 * it as JSON.
 */
using Saga.Common;
using Saga.Database;
using Saga.Security;
using System.ComponentModel;
using System.Runtime.CompilerServices;

[TypeConverter(typeof(JSONClassConverter<InventoryToogleEquipedItem>))]
public class InventoryToogleEquipedItem : DbBase
{
	public InventoryToogleEquipedItem()
	{
	}

	public InventoryToogleEquipedItem(EquippmentSlot EquipmentSlot, Slots unitSlot, string ItemID)
	{
		this.EquipmentSlot = EquipmentSlot;
		this.UnitSlot = unitSlot;
		this.ItemID = ItemID;
	}

	[Db("eslot")]
	public EquippmentSlot EquipmentSlot { get; set; }

	[Db("itemID")]
	public string ItemID { get; set; }

	[Db("uslot")]
	public Slots UnitSlot { get; set; }
}
