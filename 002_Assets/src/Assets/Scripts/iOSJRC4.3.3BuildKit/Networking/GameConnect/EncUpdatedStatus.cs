using System.ComponentModel;
using Saga.Database;

namespace AE {
/// The status an encounter (DungeonQuest) reached, sent back to the server with UpdateQuest.
[TypeConverter(typeof(JSONClassConverter<EncUpdatedStatus>))]
public class EncUpdatedStatus : DbBase
{
    [Db("id")]      public string id { get; set; }
    [Db("status")]  public int status { get; set; }

    public EncUpdatedStatus() { }

    public EncUpdatedStatus(string id, int status)
    {
        this.id = id;
        this.status = status;
    }
}
}
