/*
 * One row per upgraded unit in the training save request: unit id, new level and experience,
 * serialized under the keys "id", "lvl" and "exp". The parameterless constructor sets an empty id
 * and zero values.
 */
using System.ComponentModel;
using Saga.Utils;
using Saga.Database;

[TypeConverter(typeof(JSONTableConverter<TrainingOutDataList, TrainingOutData>))]
public class TrainingOutDataList : DbTable<TrainingOutData> {}

[TypeConverter(typeof(JSONClassConverter<TrainingOutData>))]
public class TrainingOutData : DbBase {
	public TrainingOutData() : base()
	{
		uid = string.Empty;
		lvl = 0;
		exp = 0;
	}
	public TrainingOutData(string uid, int lvl, int exp) : base()
	{
		this.uid = uid;
		this.lvl = lvl;
		this.exp = exp;
	}
	
	[Db("id")] 		public string uid { get; set; }
	[Db("lvl")] 	public int lvl { get; set; }
	[Db("exp")] 	public int exp { get; set; }
}
