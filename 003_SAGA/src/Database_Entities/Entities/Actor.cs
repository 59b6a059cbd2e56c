/*
 * Actor is a database-mapped record of a combatant: title and description ids, skin and sounds,
 * race, class, tier, fraction, four core stats, quest-point cost, HP multiplier, skill and perk
 * references, a drop list and equipment slots. Equipment slots live as entries in Slots and are
 * read and written only through getEquippmentTypeAt and setEquippmentTypeAt, which look an entry
 * up by slot. The constructor relies on the setter to seed one entry for each of the eight left
 * and right row slots.
 */
using Saga.Common;
using System.ComponentModel;
using Saga.Security;
using SimpleJSON;
using static Saga.Database.Entities.Item;

namespace Saga.Database.Entities
{
[TypeConverter(typeof(JSONClassConverter<Actor>))]
public class Actor : DbEntity
{
    [Db("tid", true, true)] public string TitleID { get; set; }
    [Db("did", false, true)] public string DescriptionID { get; set; }
    [Db("skin")] public string Skin { get; set; }
    [Db("sndd")] public string SoundDie { get; set; }
    [Db("sndh")] public string SoundHit { get; set; }
    [Db("race")] public Races Race { get; set; }
    [Db("clss")] public Classes Class { get; set; }
    [Db("tier")] public Tier Tier { get; set; }
    [Db("fract")] public Saga.Common.Fractions Fraction { get; set; }
    [Db("str")] public float Strength { get; set; }
    [Db("dex")] public float Dexterity { get; set; }
    [Db("int")] public float Intelligence { get; set; }
    [Db("vit")] public float Vitality { get; set; }
    [Db("cost_qp")] public int CostQP { get; set; }
    [Db("hp_mult")] public float HPMult { get; set; }
    [Db("skills")] public SkillRefList Skills { get; set; }
    [Db("perks")] public SkillRefList Perks { get; set; }
    [Db("drop")] public ProbabilityItemList Drop { get; set; }
    [Db("slots")] public EquippmentSlotInfoList Slots { get; set; }
    [Db("boss")] public int Boss { get; set; }

	/// <summary>
	/// Slots must be assigned before the eight setEquippmentTypeAt calls below, because the setter
	/// dereferences it. HPMult starts at 1 while the stats start at 0.
	/// </summary>
	public Actor()
	{
		TitleID = "";
		DescriptionID = "";
        Race = Races.None;
        Class = Classes.None;
        Tier = Tier.None;
        Strength = 0;
        Dexterity = 0;
        Intelligence = 0;
        Vitality = 0;
        HPMult = 1;
        Skills = new SkillRefList();
        Perks = new SkillRefList();
        Drop = new ProbabilityItemList();
        Slots = new EquippmentSlotInfoList();
        setEquippmentTypeAt(EquippmentSlot.Row0Left, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row1Left, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row2Left, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row3Left, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row0Right, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row1Right, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row2Right, EquippmentType.None);
        setEquippmentTypeAt(EquippmentSlot.Row3Right, EquippmentType.None); 
    }

    /// <summary>
    /// Returns None both when the slot has no entry and when its entry is set to None, so callers
    /// cannot tell the two cases apart.
    /// </summary>
    public EquippmentType getEquippmentTypeAt(EquippmentSlot slot)
    {
        var info = Slots.findBySlot(slot);
        if (info != null) { 
            return info.EquippmentType; }
        return EquippmentType.None;
    }

    /// <summary>
    /// Works as an upsert: when findBySlot returns null, a new entry for the slot is appended
    /// first, and then the type is written to whichever entry was found or created.
    /// </summary>
    public void setEquippmentTypeAt(EquippmentSlot slot, EquippmentType type)
    {
        var info = Slots.findBySlot(slot);
        if(info == null)
        {
            info = new EquippmentSlotInfo();
            info.EquippmentSlot = slot;
            Slots.Add(info);
        }
        info.EquippmentType = type;
    }

    /// <summary>
    /// Passes TitleID to Lang.stringWithStringId, so Title is the looked-up string and not the raw
    /// id. DescriptionID is not used here.
    /// </summary>
    public override string Title
    {
        get
        {
            return Lang.stringWithStringId(TitleID);
        }
    }
}
}
