using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after claiming level up rewards
[TypeConverter(typeof(JSONClassConverter<ClaimLevelUpRewardsResponse>))]
public class ClaimLevelUpRewardsResponse : DbBase {

	[Db("items")]		public InventoryItemInfoList items { get; set; } //items rewarded for leveling up

	public ClaimLevelUpRewardsResponse() : base (){
		this.items = new InventoryItemInfoList();
	}
}
