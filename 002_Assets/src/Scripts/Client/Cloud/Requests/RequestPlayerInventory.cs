using System.ComponentModel;
using Saga.Database;

public class RequestPlayerInventory
{
    [TypeConverter(typeof(JSONClassConverter<PlayerInventoryResult>))]
    public class PlayerInventoryResult : DbBase
    {
        public PlayerInventoryResult()
        {
            items = new InventoryItemInfoList();
        }
        [Db("items")]
        public InventoryItemInfoList items { get; set; }
        [Db("size")]
        public int InventorySize { get; set; }
    }
}
