using System.ComponentModel;

using Saga.Database;

/// <summary> 
/// One table of the server, as ServerTableInfoList holds it: known by its id.
/// </summary>
[TypeConverter(typeof(JSONClassConverter<ServerTableInfo>))]
public class ServerTableInfo : DbEntity
{
}
