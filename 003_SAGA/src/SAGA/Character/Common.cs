/*
 * Declares the numeric codes for races, classes, attributes, durations, comparisons and battle
 * modes, plus the data classes for skills. Skill holds its ActionList and costs, SkillRef binds a
 * skill id to a slot, SkillWithGenData pairs a skill id with a power level, and SkillPower records
 * either a fixed value or per-stat coefficients. Stats holds a combatant's values as SafeFloat.
 * Each class and table is tied to JSON through its TypeConverter attribute, and Skill titles
 * resolve through Lang. Many enums carry aliases that share a value with a main member.
 */
using System;
using System.ComponentModel;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Security;

namespace Saga.Common
{
    /// <summary>
    /// This enum has no [Flags] attribute. Human through Dragon are single bits, but DarkElf
    /// through Troll count up from 0x41, so they overlap Dragon's bit and must be compared by
    /// equality, not by bit tests.
    /// </summary>
    public enum Races
    {
        None = 0x0,
        Human = 0x1,
        Elf = 0x2,
        Dwarf = 0x4,
        Orc = 0x8,
	    Undead = 0x10,
	    Beast = 0x20,
	    Dragon = 0x40,
        DarkElf = 0x41,
        Demon = 0x42,
        Goblin = 0x43,
        Golem = 0x44,
        Monster = 0x45,
        Shade = 0x46,
        Spirit = 0x47,
        Troll = 0x48,
        HUMAN = Human, DWARF = Dwarf, UNDEAD = Undead, SPIRIT = Spirit, MECHA = Golem,
    }

    public enum Classes
    {
        None = 0x0,
        Fighter = 0x1,
        Rogue = 0x2,
        Ranger = 0x4,
        Mage = 0x8,
        Cleric = 0x10,
        Warlock = 0x20,
        INVALID = None, FIGHTER = Fighter, ROGUE = Rogue, RANGER = Ranger, MAGE = Mage, CLERIC = Cleric, WARRIOR = Warlock,
    }

    /// <summary>
    /// Marked [Flags], so one value can hold several elements; Fire | Water is 0x3.
    /// </summary>
    [Flags]
    public enum Attributes
    {
        None = 0x0,
        Fire = 0x1,
        Water = 0x2,
        Earth = 0x4,
        Iron = 0x8,
        Wood = 0x10,
        Air = 0x20
    }

    /// <summary>
    /// None and Immediate are both 0, so OneTurn is 1 and each turn member's value equals its turn
    /// count, up to TenTurns at 10. Permanent is 11, Realtime 12, WhileActive 13, Dead 14 and
    /// Special 15.
    /// </summary>
    public enum Duration
    {
        None,
        Immediate = 0,
        OneTurn,
        TwoTurns,
        TreeTurns,
        FourTurns,
        FiveTurns,
        SizTurns,
        SevenTurns,
        EightTurns,
        NineTurns,
        TenTurns,
        Permanent,
        Realtime,
        WhileActive,
        Dead, Special, RealTime = Realtime, PERMANENT_REALTIME = Realtime, PERPETUAL = Permanent, WHILE_ACTIVE = WhileActive,
    }

    /// <summary>
    /// Sequential codes without [Flags], so a value holds exactly one element, unlike Attributes.
    /// </summary>
    public enum Elemental
    {
        None = 0,
        Fire = 1,
        Water = 2,
        Ice = 3,
        Earth = 4,
        Wind = 5,
        Dark = 6,
        White = 7
    }

    /// <summary>
    /// Numbered upward from 0, so tiers can be ordered by value, with Boss highest at 3.
    /// </summary>
    public enum Ellitness
    {
        Common = 0,
        Champion = 1,
        Ellite = 2,
        Boss = 3
    }
}

namespace Saga.Database.Entities
{
    [TableDb("skills", "Skills")]
    [TypeConverter(typeof(JSONClassConverter<Skill>))]
    public class Skill : DbEntity
    {
        [Db("tid", true, true)]
        public string TitleID { get; set; }
        [Db("did", false, true)]
        public string DescriptionID { get; set; }
        [Db("actions")]
        public ActionList Actions { get; set; }
        [Db("icon")]
        public string Icon { get; set; }
        [Db("hit")]
        public string SoundHit { get; set; }
        [Db("act")]
        public string SoundAct { get; set; }
        [Db("rate")]
        public Rates Rate { get; set; }
        [Db("cost")]
        public int Cost { get; set; }
        [Db("lvlreq")]
        public int LevelReq { get; set; }

        /// <summary>
        /// Actions starts empty. Title is looked up through Lang on each read, so reloading the
        /// language changes it without touching the skill.
        /// </summary>
        public Skill()
        {
            Actions = new ActionList();
        }

        public override string Title
        {
            get { return Lang.stringWithStringId(TitleID); }
        }
    }

    [TableDb("skills", typeof(Skill))]
    [TypeConverter(typeof(JSONTableConverter<SkillList, Skill>))]
    public class SkillList : DbTable<Skill>
    {}

    [TypeConverter(typeof(JSONClassConverter<SkillRef>))]
    public class SkillRef : DbBase
    {
        [Db("sid")]
        public string SkillID { get; set; }
        [Db("cslot")]
        public Slots Slot { get; set; }
        [Db("csnd")]
        public string CastSound { get; set; }
    }

    [TableDb("skillRefs", typeof(SkillRef))]
    [TypeConverter(typeof(JSONTableConverter<SkillRefList, SkillRef>))]
    public class SkillRefList : DbTable<SkillRef>
    {}

    [TypeConverter(typeof(JSONClassConverter<SkillWithGenData>))]
    public class SkillWithGenData : DbEntity
    {
        [Db("sid")]
        public string SkillID { get; set; }
        [Db("powerLevel")]
        public int PowerLevel { get; set; }
    }

    [TypeConverter(typeof(JSONTableConverter<SkillWithGenDataList, SkillWithGenData>))]
    public class SkillWithGenDataList : DbTable<SkillWithGenData>
    {}

    /// <summary>
    /// Holds either a fixed value or four per-stat coefficients, and isFixed records which form is
    /// in use. Each factory below sets only the fields of its own form.
    /// </summary>
    [TypeConverter(typeof(JSONClassConverter<SkillPower>))]
    public class SkillPower : DbBase
    {
        [Db("fix")]
        public bool isFixed { get; set; }
        [Db("rat")]
        public bool isRatio { get; set; }
        [Db("lst")]
        public bool isPrev { get; set; }
        [Db("str")]
        public float kSTR { get; set; }
        [Db("dex")]
        public float kDEX { get; set; }
        [Db("int")]
        public float kINT { get; set; }
        [Db("bit")]
        public float kVIT { get; set; }
        [Db("val")]
        public float fixedValue { get; set; }
        [Db("rng")]
        public float spreadRange { get; set; }

        /// <summary>
        /// Sets isFixed to true and stores fixedValue; the kSTR to kVIT coefficients stay 0 and
        /// isPrev stays false.
        /// </summary>
        public static SkillPower FixedValue(float value, float range = 0, bool isRatio = false)
        {
            var obj = new SkillPower();
            obj.isFixed = true;
            obj.isRatio = isRatio;
            obj.fixedValue = value;
            obj.spreadRange = range;
            return obj;
        }
        /// <summary>
        /// Sets isFixed to false and the four coefficients, leaving fixedValue at 0. spreadRange
        /// and isRatio are set the same way as in FixedValue.
        /// </summary>
        public static SkillPower StatValue(float kSTR, float kDEX, float kINT, float kVIT, float range = 0, bool isRatio = false)
        {
            var obj = new SkillPower();
            obj.isFixed = false;
            obj.isRatio = isRatio;
            obj.kSTR = kSTR;
            obj.kDEX = kDEX;
            obj.kINT = kINT;
            obj.kVIT = kVIT;
            obj.spreadRange = range;
            return obj;
        }
    }
}

namespace Saga.Common
{
    public enum CompareOperator
    {
        IsLess = 0,
        IsMore = 1,
        IsEqual = 2,
        IsNot = 3,
        /// <summary>
        /// Less, Greater, Equals and NotEquals are aliases of the Is forms, with the same values 0
        /// to 3.
        /// </summary>
        Less = IsLess, Greater = IsMore, Equals = IsEqual, NotEquals = IsNot,
    }

    public enum BattleMode
    {
        PvE = 0,
        PvP = 1,
        PvA = 2,
        /// <summary>
        /// INTERACTIVE and NON_INTERACTIVE are separate codes 3 and 4, while BATTLE and Single are
        /// aliases of PvE at 0.
        /// </summary>
        INTERACTIVE = 3, NON_INTERACTIVE = 4, BATTLE = PvE, Single = PvE,
    }
}

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<Stats>))]
    public class Stats : DbEntity
    {
        [Db("hp")]
        public SafeFloat Health { get; set; }
        [Db("str")]
        public SafeFloat Strength { get; set; }
        [Db("dex")]
        public SafeFloat Dexterity { get; set; }
        [Db("int")]
        public SafeFloat Intelligence { get; set; }
        [Db("vit")]
        public SafeFloat Vitality { get; set; }
        [Db("csc")]
        public SafeFloat CriticalStrikeChance { get; set; }
        [Db("par")]
        public SafeFloat PhysicalArmor { get; set; }
        [Db("ear")]
        public SafeFloat ElementalArmor { get; set; }
        /// <summary>
        /// The four virtual properties from here on carry no Db attribute, unlike the eight fields
        /// above, and derived classes can override them.
        /// </summary>
        public virtual SafeFloat BlockChance { get; set; }
        public virtual SafeFloat EvadeChance { get; set; }
        public virtual SafeFloat PhysicalResistance { get; set; }
        public virtual SafeFloat ElementalResistance { get; set; }
    }
}
