/*
 * Extends UnitInfo with a boss type code, and isBoss is true only when that code is 2.
 * MonsterInfoList returns the first monster with a given slot, or null.
 */
using System.ComponentModel;

using Saga.Database;
using Saga.Common;
using Saga.Database.Entities;

using SimpleJSON;

[TypeConverter(typeof(JSONClassConverter<MonsterInfo>))]
public class MonsterInfo : UnitInfo
{
	[Db("boss")]	public int bossType { get; set; }

	public bool isBoss{
		get
		{
			return bossType == 2;
		}
	}
}

[TypeConverter(typeof(JSONTableConverter<MonsterInfoList, MonsterInfo>))]
public class MonsterInfoList : DbTable<MonsterInfo>
{
	public MonsterInfo findBySlot( Slots slot )
	{
		foreach( var info in this )
		{
			if ( info.Slot == slot )
				return info;
		}

		return null;
	}
}
