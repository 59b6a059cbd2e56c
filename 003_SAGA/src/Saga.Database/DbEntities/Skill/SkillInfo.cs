/*
 * Describes a skill by name, sounds, id, slot, rate, icon and its list of actions for JSON
 * conversion; SkillInfoList is its table type.
 */
using System;
using System.ComponentModel;

using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;

[TypeConverter(typeof(JSONClassConverter<SkillInfo>))]
public class SkillInfo : DbBase
{
	[Db("name")]		public string Name			{ get; set; }
	[Db("description")]	public string Description	{ get; set; }
	[Db("hit")]			public string SoundHit		{ get; set; }
	[Db("act")]			public string SoundAct		{ get; set; }
	[Db("sid")]			public string SkillID		{ get; set; }
	[Db("cslot")]		public Slots Slot		{ get; set; }
	[Db("actions")]		public ActionList Actions	{ get; set; }
	[Db("icon")]		public string Icon			{ get; set; }
	[Db("rate")]		public Rates Rate				{ get; set; }
	
	/// <summary>
	/// Sounds default to empty strings and Actions to an empty list.
	/// </summary>
	public SkillInfo() : base()
	{
		Actions = new ActionList();
		SoundHit = "";
		SoundAct = "";
	}

	/// <summary>
	/// Returns the first action, or null when Actions is null or empty.
	/// </summary>
	public Saga.Database.Entities.Action mainAction
	{
		get
		{
			return Actions != null && Actions.Count > 0 ? Actions[0] : null;
		}
	}
};

[TypeConverter(typeof(JSONTableConverter<SkillInfoList, SkillInfo>))]
public class SkillInfoList : DbTable<SkillInfo>
{
}
