using System.ComponentModel;
using Saga.Database;

/// This represents the goblin chest given to you from the backend
[TypeConverter(typeof(JSONClassConverter<GoblinChestResponce>))]
public class GoblinChestResponce : DbBase {
	[Db("tl")]	public long timeLeft { get; set; }	//milliseconds until the chest can be claimed
}
