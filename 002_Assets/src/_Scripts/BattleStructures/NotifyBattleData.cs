/*
 * Carries a finished battle's report to the server: player, quest, encounter and floor ids,
 * per-unit results, items gained and used, gems and experience. Each value is serialized under the
 * key its Db attribute names.
 */
using System.ComponentModel;
using AE;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;

[TypeConverter(typeof(JSONClassConverter<NotifyBattleData>))]
public class NotifyBattleData : DbBase
{
	/// <summary>
	/// Both constructors start the item lists empty, so callers can assign or add to them without
	/// null checks.
	/// </summary>
	public NotifyBattleData()
	{
		this.Units = new NotifyBattleUnitDataList();
		this.ItemsGained = new ItemRefList();
		this.ItemsUsed = new ItemRefList();
	}

	/// <summary>
	/// The coins value is not stored. Result is not set here, so it keeps its default, Won, unless
	/// the caller assigns it.
	/// </summary>
	public NotifyBattleData(string pid, string qid, string subqId, int floor, int coins, int gems, float experience, NotifyBattleUnitDataList units)
	{
		this.ItemsGained = new ItemRefList();
		this.ItemsUsed = new ItemRefList();
		this.PlayerId = pid;
		this.QuestId = qid;
		this.EncounterId = subqId;
		this.FloorIndex = floor;
		this.Units = units;
		this.Gems = gems;
		this.Experience = experience;
	}

	[Db("pid")]
	public string PlayerId { get; set; }

	[Db("qid")]
	public string QuestId { get; set; }

	[Db("subqId")]
	public string EncounterId { get; set; }

	[Db("floor")]
	public int FloorIndex { get; set; }

	[Db("units")]
	public NotifyBattleUnitDataList Units { get; set; }

	[Db("itemsGained")]
	public ItemRefList ItemsGained { get; set; }

	[Db("itemsUsed")]
	public ItemRefList ItemsUsed { get; set; }

	[Db("gems")]
	public int Gems { get; set; }

	[Db("experience")]
	public float Experience { get; set; }

	[Db("res")]
	public NotifyBattleData.BattleResult Result { get; set; }

	public enum BattleResult
	{
		Won,
		Lost,
		Match
	}
}
