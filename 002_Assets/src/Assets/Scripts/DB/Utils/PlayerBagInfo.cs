using System.ComponentModel;
using Saga.Database;
using Saga.Database.Entities;

/// A player's bag document of the "pitems" collection: the items the player owns.
[TypeConverter(typeof(JSONClassConverter<PlayerBagInfo>))]
public class PlayerBagInfo : DbBase
{
    [Db("items")] public ItemRefList items { get; set; }

    public PlayerBagInfo()
    {
        items = new ItemRefList();
    }
}
