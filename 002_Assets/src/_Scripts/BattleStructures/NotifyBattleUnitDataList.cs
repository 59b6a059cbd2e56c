/*
 * Serializable table of per-unit battle reports, used as the report's units.
 */
using System.ComponentModel;
using Saga.Database;

[TypeConverter(typeof(JSONTableConverter<NotifyBattleUnitDataList, NotifyBattleUnitData>))]
public class NotifyBattleUnitDataList : DbTable<NotifyBattleUnitData>
{
}
