/*
 * Records how often one target was killed, under short serialized keys: the target's id, faction,
 * relation and kill count, plus the level and elite rank stored with it.
 */
using System.ComponentModel;
using Saga.Common;
using Saga.Database;

[TypeConverter(typeof(JSONClassConverter<KillData>))]
public class KillData : DbBase
{
	public KillData()
	{
	}

	public KillData(string targetId, Fractions fraction, Relation relation, int targetCount)
	{
		this.TargetActorID = targetId;
		this.TargetFraction = fraction;
		this.TargetRelation = relation;
		this.Count = targetCount;
	}

	[Db("tId")]
	public string TargetActorID { get; set; }

	[Db("f")]
	public Fractions TargetFraction { get; set; }

	[Db("r")]
	public Relation TargetRelation { get; set; }

	[Db("c")]
	public int Count { get; set; }

	[Db("l")]
	public int Level { get; set; }

	[Db("e")]
	public int Elitness { get; set; }
}
