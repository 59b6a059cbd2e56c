using System.ComponentModel;
using Saga.Database;
using Saga.Database.Entities;

/// <summary>
/// A player's bag, as App42 storage keeps it (collection "pitems", the document Player.InventoryDocId names).
/// </summary>
[TypeConverter(typeof(JSONClassConverter<PlayerBagInfo>))]
public class PlayerBagInfo : DbBase
{
    public PlayerBagInfo()
    {
        items = new ItemRefList();
    }

    [Db("items")]
    public ItemRefList items { get; set; }
}
