/*
 * Table type for generic DbEntity rows, converted to JSON as one list.
 */
using System.ComponentModel;

using Saga.Database;

[System.ComponentModel.TypeConverter(typeof(JSONTableConverter<EntityList, DbEntity>))]
public class EntityList : DbTable<DbEntity>
{
}
