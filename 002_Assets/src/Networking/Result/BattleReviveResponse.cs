using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after reviving in a battle
[TypeConverter(typeof(JSONClassConverter<BattleReviveResponse>))]
public class BattleReviveResponse : DbBase {

	[Db("gems")]		public int gems { get; set; } //how many gems squad has left
}
