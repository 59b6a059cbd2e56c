/*
 * Reads a table of DailyReward rows from the "items" key; each row pairs a day number ("d") with
 * an item list ("it"). Both constructors create empty lists, so rewards is non-null on a new
 * object.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System.Security;
using Saga.Database;

[TypeConverter(typeof(JSONClassConverter<DailyRewardsResponse>))]
public class DailyRewardsResponse : DbBase {
	
	[Db("items")] public DailyRewardList rewards { get; set; }

	public DailyRewardsResponse() : base(){
		this.rewards = new DailyRewardList();
	}
}

[TypeConverter(typeof(JSONTableConverter<DailyRewardList,DailyReward>))]
public class DailyRewardList : DbTable<DailyReward> {}

[TypeConverter(typeof(JSONClassConverter<DailyReward>))]
public class DailyReward : DbBase {
	[Db("d")] public int day {get; set;}
	[Db("it")] public InventoryItemInfoList rewards {get; set;}

	public DailyReward() : base() {
		this.rewards = new InventoryItemInfoList();
	}
}
