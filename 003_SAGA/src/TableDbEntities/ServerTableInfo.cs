/*
 * Declares the JSON table type that holds ServerTableInfo rows.
 */
using System.ComponentModel;

using Saga.Database;
using Saga.Database.Entities;

[TypeConverter(typeof(JSONTableConverter<ServerTableInfoList, ServerTableInfo>))]
public class ServerTableInfoList : DbTable<ServerTableInfo>
{
}
