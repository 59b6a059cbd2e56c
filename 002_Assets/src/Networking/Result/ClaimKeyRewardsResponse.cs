using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after claiming key rewards
[TypeConverter(typeof(JSONClassConverter<ClaimKeyRewardsResponse>))]
public class ClaimKeyRewardsResponse : DbBase
{
    [Db("keys")] public InventoryItemInfoList keys { get; set; } //keys that were rewarded
}
