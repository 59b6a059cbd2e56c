using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after opening a lottery chest
[TypeConverter(typeof(JSONClassConverter<LotteryOpenChestResponse>))]
public class LotteryOpenChestResponse : DbBase {
	[Db("items")]	public InventoryItemInfoList items { get; set; }	//the loot of the chest
}
