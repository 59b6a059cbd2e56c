/*
 * Describes one unit: identity, class, race, slot, combat stats, experience range, skills,
 * equipment, persistent stats and rewards, mapped member by member to Db keys for JSON conversion.
 * The constructor creates every list empty and sets level 1, alive, and a health multiplier of 1.
 * The lookup helpers scan Skills and EquippedItems in list order, and UnitInfoList adds a
 * first-match search by slot.
 */
using System.ComponentModel;

using Saga.Common;
using Saga.Database;
using Saga.Security;
using Saga.Database.Entities;

using SimpleJSON;

[TypeConverter(typeof(JSONClassConverter<UnitInfo>))]
public partial class UnitInfo : DbBase
{
	[Db("name")]		public string		Name			{ get; set; }
	[Db("description")]	public string		Description		{ get; set; }
	[Db("class")]		public Classes		Class			{ get; set; }
	[Db("relation")]	public Relation		Relation		{ get; set; }
	[Db("fract")]		public Fractions	Fraction		{ get; set; }
	[Db("race")]		public Races		Race			{ get; set; }
	[Db("slot")]		public Slots		Slot			{ get; set; }
	[Db("skin")]		public string		Skin			{ get; set; }
	[Db("tier")]		public Tier			Tier			{ get; set; }
	[Db("hp")]			public float		Health			{ get; set; }
	[Db("hp_mult")]		public float		HealthMultiplier	{ get; set; }
	[Db("cAHp")]		public float		ActualHealth	{ get; set; }
	[Db("exp")]			public int			Experience		{ get; set; }
	[Db("exp0")]		public int			ExperienceStart { get; set; }
	[Db("exp1")]		public int			ExperienceEnd	{ get; set; }
	/// <summary>
	/// Has no Db key; OnParseFinished copies Experience into it, keeping the value as parsed while
	/// Experience itself may change later.
	/// </summary>
	public				int			Experience0;

	[Db("experience")]	public int			ExperienceToKill{ get; set; }
	[Db("lvl")]			public int			Level			{ get; set; }

	[Db("dex")]			public float		Dexterity		{ get; set; }
	[Db("int")]			public float		Intelligence	{ get; set; }
	[Db("str")]			public float		Strength		{ get; set; }
	[Db("vit")]			public float		Vitality		{ get; set; }

	[Db("sndd")]		public string		SoundDie		{ get; set; }
	[Db("sndh")]		public string		SoundHit		{ get; set; }

	[Db("perks")]		public SkillInfoList Perks			{ get; set; }
	[Db("skills")]		public SkillInfoList Skills			{ get; set; }

	[Db("cid")]			public string		CharacterID		{ get; set; }
	[Db("uid")]			public string		UnitID			{ get; set; }

	[Db("alive")]		public bool			IsAlive			{ get; set; }

	[Db("eq_items")]	public EquippmentInfoList EquippedItems { get; set; }

	[Db("stats")]		public PersistentStatList Stats		{ get; set; }
	[Db("actions")]		public PersistentActionList Actions	{ get; set; }

	[Db("rew")]			public InventoryItemInfoList Rewards { get; set; }


	/// <summary>
	/// Returns the first skill whose Slot matches. If none matches, it returns the last skill
	/// iterated, and it returns null only when Skills is empty. For example, skills in slots A and
	/// B with slot C requested yields the B skill.
	/// </summary>
	public SkillInfo getSkillAtSlot( Slots slot )
	{
		SkillInfo skillInfo = null;
		foreach ( SkillInfo rowSkillInfo in Skills )
		{
			skillInfo = rowSkillInfo;
			if ( rowSkillInfo.Slot == slot )
				return rowSkillInfo;
		}
		return skillInfo;
	}
	
	/// <summary>
	/// Resolves the skill for the unit's own Slot, with the same last-skill fallback.
	/// </summary>
	public SkillInfo Skill{ get{ return getSkillAtSlot(Slot); } }
	
	/// <summary>
	/// Only an entry that sits in the slot and reports IsEquipped counts; an unequipped entry for
	/// that slot is skipped and the scan continues.
	/// </summary>
	public EquippmentInfo getEquippedItem( EquippmentSlot slot )
	{
		foreach ( EquippmentInfo equippmentInfo in EquippedItems )
		{
			if ( equippmentInfo.Slot == slot &&
				equippmentInfo.IsEquipped )
			{
				return equippmentInfo;
			}
		}

		return null;
	}
	
	/// <summary>
	/// Unlike getEquippedItem, takes the first entry for the slot whether or not it is equipped;
	/// returns None when no entry has that slot.
	/// </summary>
	public EquippmentType getEquippmentType( EquippmentSlot slot )
	{
		foreach ( EquippmentInfo equippmentInfo in EquippedItems )
		{
			if ( equippmentInfo.Slot == slot )
			{
				return equippmentInfo.equippmentType;
			}
		}
		
		return EquippmentType.None;

	}

	public override void OnParseFinished( JSONClass jc )
	{
		// The base parse runs first, so Experience already holds the parsed value when it is
		// copied.
		base.OnParseFinished( jc );
		Experience0 = Experience;
	}

	public UnitInfo() : base()
	{
		Perks			= new SkillInfoList();
		Skills			= new SkillInfoList();
		EquippedItems	= new EquippmentInfoList();
		Stats			= new PersistentStatList();
		Actions			= new PersistentActionList();
		Rewards			= new InventoryItemInfoList();
		Level = 1;
		IsAlive = true;
		HealthMultiplier = 1;
	}
};

[TypeConverter( typeof( JSONTableConverter< UnitInfoList, UnitInfo > ) )]
public class UnitInfoList : DbTable<UnitInfo>
{
	/// <summary>
	/// Returns the first unit in list order with that slot, or null.
	/// </summary>
	public UnitInfo findUnitWithSlot( Slots slot )
	{
		foreach( UnitInfo info in this )
		{
			if ( info.Slot == slot )
				return info;
		}

		return null;
	}
}
