/*
 * A unit's kill list, with at most one entry per target id and relation when filled through
 * addOrIncreaseDataCount.
 */
using System.ComponentModel;
using Saga.Common;
using Saga.Database;

[TypeConverter(typeof(JSONTableConverter<KillDataList, KillData>))]
public class KillDataList : DbTable<KillData>
{
	public KillData findData(string targetId, Relation relation)
	{
		foreach (KillData killData in this)
		{
			if (killData.TargetActorID == targetId && killData.TargetRelation == relation)
			{
				return killData;
			}
		}
		return null;
	}

	/// <summary>
	/// A repeat kill of the same id and relation only adds targetCount. The faction, level and
	/// elitness passed later are ignored, so the first kill's values stay.
	/// </summary>
	public KillData addOrIncreaseDataCount(string targetId, Fractions fraction, Relation relation, int targetCount, int level, int elitness)
	{
		KillData killData = this.findData(targetId, relation);
		if (killData == null)
		{
			killData = new KillData(targetId, fraction, relation, targetCount);
			killData.Level = level;
			killData.Elitness = elitness;
			base.Add(killData);
		}
		else
		{
			killData.Count += targetCount;
		}
		return killData;
	}
}
