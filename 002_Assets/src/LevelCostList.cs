/*
 * Per-level cost table converted from JSON, where each row pairs a level (key "ul") with a float
 * cost (key "e").
 */
using System.ComponentModel;
using Saga.Utils;
using Saga.Database;

[TypeConverter(typeof(JSONTableConverter<LevelCostList, LevelCost>))]
public class LevelCostList : DbTable<LevelCost> {}

[TypeConverter(typeof(JSONClassConverter<LevelCost>))]
public class LevelCost : DbBase {
	[Db("ul")] public int level { get; set; } // уровень
	[Db("e")] public float Cost { get; set; }
}
