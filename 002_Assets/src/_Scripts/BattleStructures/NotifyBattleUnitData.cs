/*
 * Reports one unit's state at battle end: its slot and id, its persisted stats and actions, its
 * kills, the experience it earned and whether it survived.
 */
using System.ComponentModel;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;

[TypeConverter(typeof(JSONClassConverter<NotifyBattleUnitData>))]
public class NotifyBattleUnitData : DbBase
{
	/// <summary>
	/// Starts with empty lists and the unit marked alive.
	/// </summary>
	public NotifyBattleUnitData()
	{
		this.Stats = new PersistentStatList();
		this.Actions = new PersistentActionList();
		this.Kills = new KillDataList();
		this.IsAlive = true;
	}

	/// <summary>
	/// Null lists are replaced with empty ones, so Stats, Actions and Kills are never null after
	/// construction.
	/// </summary>
	public NotifyBattleUnitData(string uid, Slots sl, PersistentStatList stats, PersistentActionList actions, KillDataList kills, float experience, bool isAlive)
	{
		this.UnitID = uid;
		this.Slot = sl;
		this.Stats = ((stats == null) ? new PersistentStatList() : stats);
		this.Actions = ((actions == null) ? new PersistentActionList() : actions);
		this.Kills = ((kills == null) ? new KillDataList() : kills);
		this.Experience = experience;
		this.IsAlive = isAlive;
	}

	[Db("s")]
	public Slots Slot { get; set; }

	[Db("uid")]
	public string UnitID { get; set; }

	[Db("stats")]
	public PersistentStatList Stats { get; set; }

	[Db("actions")]
	public PersistentActionList Actions { get; set; }

	[Db("kills")]
	public KillDataList Kills { get; set; }

	[Db("exp")]
	public float Experience { get; set; }

	[Db("alive")]
	public bool IsAlive { get; set; }
}
