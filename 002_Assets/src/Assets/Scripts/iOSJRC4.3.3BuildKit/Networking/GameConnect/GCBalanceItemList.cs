using System.ComponentModel;
using Saga.Database;

/// The goblin chest balance the server sends with the status bar info ("gc_data"); the client reads no field of its items.
[TypeConverter(typeof(JSONTableConverter<GCBalanceItemList, GCBalanceItem>))]
public class GCBalanceItemList : DbTable<GCBalanceItem>
{
}

/// One entry of the goblin chest balance.
[TypeConverter(typeof(JSONClassConverter<GCBalanceItem>))]
public class GCBalanceItem : DbEntity
{
}
