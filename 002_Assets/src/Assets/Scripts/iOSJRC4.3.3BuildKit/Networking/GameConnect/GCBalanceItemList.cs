using System.ComponentModel;
using Saga.Database;

/// The items the goblin chest gives (status bar info, gc_data)
[TypeConverter(typeof(JSONTableConverter<GCBalanceItemList, InventoryItemInfo>))]
public class GCBalanceItemList : DbTable<InventoryItemInfo>
{
}
