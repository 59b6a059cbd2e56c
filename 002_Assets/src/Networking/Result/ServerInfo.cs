using System.ComponentModel;
using Saga.Database;

/// This represents the server info given to you from the backend (kept in PlayerInfo.clientInfo)
[TypeConverter(typeof(JSONClassConverter<ServerInfo>))]
public class ServerInfo : DbBase {
}
