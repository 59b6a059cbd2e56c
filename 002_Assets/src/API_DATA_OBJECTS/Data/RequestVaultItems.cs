/*
 * Vault data payload holding the expansion cost, the vault size and an item list, under keys
 * vcost, vsize and items.
 */
using Saga.Database;
using System.ComponentModel;
using Saga.Database.Entities;

public class RequestVaultItems
{
	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data()
		{
			// The list starts empty rather than null, so callers can iterate it before any data is
			// filled in.
			items = new InventoryItemInfoList ();
		}

        [Db("vcost")]
		public int VaultExpandCost { get; set; }

		[Db("vsize")]
		public int VaultSize { get; set; }

		[Db("items")]
		public InventoryItemInfoList items { get; set; }
	}
}
