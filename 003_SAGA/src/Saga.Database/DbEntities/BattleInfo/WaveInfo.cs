using System.ComponentModel;

using Saga.Database;

// One wave of a battle: the monsters it brings (also those a summon spawns).
[TypeConverter(typeof(JSONClassConverter<WaveInfo>))]
public class WaveInfo : DbEntity
{
	[Db("monsters")]	public MonsterInfoList Monsters { get; set; }

	public WaveInfo() : base()
	{
		Monsters = new MonsterInfoList();
	}
}
