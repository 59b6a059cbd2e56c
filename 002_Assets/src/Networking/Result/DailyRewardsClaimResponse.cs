/*
 * Maps the JSON "items" key to an inventory item list, which the constructor sets to an empty
 * list.
 */
using System.ComponentModel;
using Saga.Database;

[TypeConverter(typeof(JSONClassConverter<DailyRewardsClaimResponse>))]
public class DailyRewardsClaimResponse : DbBase {

	[Db("items")] public InventoryItemInfoList rewards { get; set; }

	public DailyRewardsClaimResponse() : base(){
		this.rewards = new InventoryItemInfoList();
	}
}
