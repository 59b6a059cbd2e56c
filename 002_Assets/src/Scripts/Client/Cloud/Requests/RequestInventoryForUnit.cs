/*
 * Describes the answer listing one unit's inventory: the items under the "items" key, starting as
 * an empty list.
 */
using System.ComponentModel;
using Saga.Database;

public class RequestInventoryForUnit
{
    [TypeConverter(typeof(JSONClassConverter<InventoryForUnitResult>))]
    public class InventoryForUnitResult : DbBase
    {
        public InventoryForUnitResult()
        {
            items = new InventoryItemInfoList();
        }
        [Db("items")]
        public InventoryItemInfoList items { get; set; }
    }
}
