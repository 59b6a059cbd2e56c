/*
 * Table of temple price rows read through the database layer, each with an id and gem and coin
 * costs.
 */
using Saga.Database;
using System.ComponentModel;

[TypeConverter(typeof(JSONTableConverter<TmpCostList, TmpCost>))]
public class TmpCostList: DbTable<TmpCost>
{}

[TypeConverter(typeof(JSONClassConverter<TmpCost>))]
public class TmpCost : DbBase
{
	[Db("id")] public string id { get; set; }
	[Db("gems")] public int gems { get; set; }
	[Db("coins")] public int coins { get; set; }
}
