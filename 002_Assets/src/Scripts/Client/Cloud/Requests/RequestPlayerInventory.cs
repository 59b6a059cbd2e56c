using System.ComponentModel;
using Saga.Database;

// A player's inventory as the server answers it (its items and the bag size): the player's own (PlayerData.Inventory) or another's (SquadInfo).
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
