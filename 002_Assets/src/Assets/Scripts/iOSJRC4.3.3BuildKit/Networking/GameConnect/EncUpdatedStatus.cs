using System.ComponentModel;
using Saga.Database;

namespace AE {
/// The status an encounter of the quest has now (sent with UpdateQuest, as EncountersStatus)
[TypeConverter(typeof(JSONClassConverter<EncUpdatedStatus>))]
public class EncUpdatedStatus : DbBase
{
	public EncUpdatedStatus() { }

	public EncUpdatedStatus(string encounterId, int status)
	{
		this.encounterId = encounterId;
		this.status = status;
	}

	[Db("eid")]
	public string encounterId { get; set; }

	[Db("status")]
	public int status { get; set; }
}
}
