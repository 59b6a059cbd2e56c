/*
 * Holds the shop's item list, bound to the "items" field of a database reply.
 */
using Saga.Database;
using System.ComponentModel;

public class RequestShopItems {

    [TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data: DbBase
	{
        [Db("items")]
		public InventoryItemInfoList items  { get; set; }
    }
}
