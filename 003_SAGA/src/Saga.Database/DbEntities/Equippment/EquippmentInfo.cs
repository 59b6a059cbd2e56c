/*
 * Models a piece of equipment: item id, slot, tier, quality, type, level limit, its effect actions
 * and the description entries that pair with them. Descriptions are matched to Actions by index,
 * so the description at position i belongs to the action at position i. ToSkill builds a SkillInfo
 * from the item's actions and text. EquippmentInfoList finds entries by slot and changes or clears
 * their ids.
 */
using System;
using System.ComponentModel;
using System.Linq;


using Saga.Common;
using Saga.Database;
using Saga.Security;
using Saga.Database.Entities;


[TypeConverter(typeof(JSONClassConverter<EquippmentInfo>))]
public class EquippmentInfo : DbEntity
{
	[Db("name")]		public string Name				{ get; set; }
	[Db("iid")]			public SafeString ItemID		{ get; set; }
	[Db("icon")]		public string Icon				{ get; set; }
	[Db("description")]	public string Description		{ get; set; }
	[Db("slot")]		public EquippmentSlot Slot		{ get; set; }
	[Db("effects")]		public ActionList Actions		{ get; set; }
	[Db("descs")]		public EntityList Descriptions	{ get; set; }

	/// <summary>
	/// Builds a new SkillInfo on every read, carrying this item's Actions, Icon, Name and
	/// Description; other skill members keep SkillInfo's constructor defaults.
	/// </summary>
	public SkillInfo ToSkill{
		get{
			SkillInfo skill = new SkillInfo();
			skill.Actions = Actions;
			skill.Icon = Icon;
			skill.Name = Name;
			skill.Description = Description;
			return skill;
		}
	}

	[Db("tier")]		public int tier					{ get; set; }
	[Db("qual")]		public int quality				{ get; set; }
	[Db("etype")]		public EquippmentType equippmentType { get; set; }

	[Db("exChId",	"characters", false)]	public string exclusiveCharacterId		{ get; set; }
	[Db("exChTitleId","lang", false)]		public string exclusiveCharacterTitleId	{ get; set; }
	[Db("minLvl")]								public int minLevel						{ get; set; }
	/// <summary>
	/// Finds the position of action in Actions using == and returns the description id at that same
	/// position; returns defaultName when Actions is null or the action is absent.
	/// </summary>
	public string getActionDescriptionId( Saga.Database.Entities.Action action, string defaultName = "" )
	{
		if ( Actions != null )
		{
			for ( int i = 0; i < Actions.Count; ++i )
			{
				if ( Actions[i] == action )
				{
					return getActionDescriptionId( i, defaultName );
				}
			}
		}
		
		return defaultName;
	}
	
	/// <summary>
	/// Returns Descriptions[idx].Id only when idx is below the count; for example, three actions
	/// with two descriptions gives defaultName for index 2.
	/// </summary>
	public string getActionDescriptionId( int idx, string defaultName = "" )
	{
		if ( Descriptions != null && idx < Descriptions.Count )
			return Descriptions[idx].Id;
		else 
			return defaultName;
	}

	/// <summary>
	/// Equipped means ItemID converts to a non-null string and IsValid accepts it.
	/// </summary>
	public bool IsEquipped
	{
		get { return (string)ItemID != null && ItemID.IsValid(); }
	}
	
	public EquippmentInfo() : base()
	{
		ItemID		= new SafeString();
		Actions		= new ActionList();
		Descriptions = new EntityList();
	}
};

[TypeConverter(typeof(JSONTableConverter<EquippmentInfoList, EquippmentInfo>))]
public class EquippmentInfoList : DbTable<EquippmentInfo>
{
	/// <summary>
	/// A null info clears the slot; otherwise the existing entry for the slot takes info's Id, so
	/// the list keeps its entries and only their ids change.
	/// </summary>
	public void setItem( EquippmentSlot slot, EquippmentInfo info )
	{
		if ( info == null )
		{
			removeBySlot( slot );
		}
		else
		{
			getItem( slot ).Id = info.Id;
		}
	}

	/// <summary>
	/// Clears the Id of every entry in the slot, not just the first, and leaves the entries in
	/// place.
	/// </summary>
	public void removeBySlot( EquippmentSlot slot )
	{
		foreach (EquippmentInfo rowItem in this)		  
			if ( rowItem.Slot == slot )
				rowItem.Id = "";
	}

	/// <summary>
	/// Returns the first entry for the slot in list order, or null.
	/// </summary>
	public EquippmentInfo getItem( EquippmentSlot slot )
	{
		foreach ( EquippmentInfo info in this )
		{
			if ( info.Slot == slot )
			{
				return info;
			}
		}
		
		return null;
	}
}
