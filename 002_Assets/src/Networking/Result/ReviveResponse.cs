using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after reviving the squad
[TypeConverter(typeof(JSONClassConverter<ReviveResponse>))]
public class ReviveResponse : DbBase {

	[Db("damaged")]		public bool SquadUnitsWereDamaged { get; set; } //if units of the squad were healed or revived
}
