using System.ComponentModel;
using Saga.Database;

/// This represents the lottery chests given to you from the backend
[TypeConverter(typeof(JSONClassConverter<LotteryItemsResponse>))]
public class LotteryItemsResponse : DbBase {
	[Db("keys")]	public InventoryItemInfoList userKeys { get; set; }	//the player's keys, one entry per key kind
	[Db("chests")]	public SceneLottery.ChestList chests { get; set; }
}
