/*
 * Defines the stored shape of quests. A Quest carries a map position, type and difficulty codes,
 * location and NPC ids, a stamina cost, a table of QuestStage entries each with its own
 * MonsterRefList, and a ProbabilityItemList of rewards. Every entity and table is bound to JSON
 * through JSONClassConverter or JSONTableConverter, and the TableDb attributes name the table each
 * list maps to. The enums at the top give the numeric codes used in these records, and several
 * aliases share one value. Quest titles are resolved at read time through the shared Lang string
 * table.
 */
using System;
using System.ComponentModel;
using Saga.Database;

namespace Saga.Common
{
    /// <summary>
    /// The real operators start at 0 and run in sequence through EXCEPT at 7. They are plain codes,
    /// not bit flags, so they cannot be combined.
    /// </summary>
    public enum OperationType
    {
        NONE = -1, //For display
        LESS = 0,
        LESS_OR_EQUAL = 1,
        EQUAL = 2,
        MORE_OR_EQUAL = 3,
        MORE = 4,
        NOT = 5,
        IN_RANGE = 6,
        EXCEPT = 7
    }

    /// <summary>
    /// Links one comparison to the next in a chain; an unset field reads as NONE because an enum
    /// defaults to 0.
    /// </summary>
    public enum NextOperation
    {
        NONE = 0,
        OR = 1,
        AND = 2
    }

    public enum QuestTopology //Watch out with the adding or removing values here. Will most likely break quests.
    {
        None = 0,
        Adventure = 1,
        Dungeon = 2,
        Encounter = 3,
        /// <summary>
        /// Open and Close share the numbers of Adventure and Dungeon, so at runtime they cannot be
        /// told apart, and ToString on 1 or 2 may return either name.
        /// </summary>
        Open = Adventure, Close = Dungeon,
    }

    public enum QuestDifficulty
    {
        None = 0,
        Easy = 1,
        Medium = 2,
        Hard = 3,
        Custom = 4,
        Wild = 5,
    }

    public enum QuestType
    {
        None = 0,
        Random = 1,
        Campaign = 2,
        Dungeon = 3,
        Event = 4,
        /// <summary>
        /// Main shares Campaign's value 2. QuestType.Dungeon is 3 while QuestTopology.Dungeon is 2,
        /// so a value must not be cast from one of these enums to the other.
        /// </summary>
        Main = Campaign,
    }

    public enum QuestStatus
    {
        /// <summary>
        /// Every alias below maps onto one of these five values, so a switch can only tell
        /// Invisible, Appeared, Started, Completed and Failed apart.
        /// </summary>
        Invisible = 0,
        Appeared = 1,
        Started = 2,
        Completed = 3,
        Failed = 4,
        // a quest floor's tiles: fogged (NotReady, Ready to explore), uncovered and not done (available, Processing, Checked), done
        NotReady = Invisible, NOT_AVAILABLE = Invisible, INACTIVE = Invisible, Ready = Invisible, available = Appeared, Available = Appeared, NEW = Appeared,
        Active = Started, Checked = Appeared, Processing = Appeared, Complete = Completed, COMPLETE = Completed, COMPLETED = Completed, completed = Completed, DONE = Completed, Finished = Completed,
    }
}

namespace Saga.Database.Entities
{
    using Saga.Common;

    [TypeConverter(typeof(JSONTableConverter<QuestList, Quest>))]
    [TableDb("quests", typeof(Quest))]
    public class QuestList : DbTable<Quest>
    {
    }

    [TableDb("quests", "Quests")]
    [TypeConverter(typeof(JSONClassConverter<Quest>))]
    public class Quest : DbEntity
    {
        [Db("tid", true, true)]
        public string TitleID { get; set; }
        [Db("did", false, true)]
        public string DescriptionID { get; set; }
        [Db("qtop")]
        public QuestTopology TopologyType { get; set; }
        [Db("qtyp")]
        public QuestType QuestType { get; set; }
        [Db("etyp")]
        public EncounterType EncounterType { get; set; }
        [Db("qdif")]
        public QuestDifficulty Difficulty { get; set; }        
        [Db("x")]
        public float X { get; set; }
        [Db("y")]
        public float Y { get; set; }
        [Db("lid", "locations", false)]
        public string LocationId { get; set; }       
        [Db("qnid", "npcs", false)]
        public string NpcId { get; set; }
        [Db("qcst")]
        public int StaminaCost { get; set; }
        [Db("qlst")]
        public QuestStageList Stages { get; set; }
        [Db("qrew")]
        public ProbabilityItemList Rewards { get; set; }
        [Db("dun")]
        public DungeonDiscoveryInfo dungeonDiscoveryInfo { get; set; }
        [Db("adv")]
        public AdventureDiscoveryInfo adventureDiscoveryInfo { get; set; }
        [Db("isd")]
        public bool isDebug { get; set; }

        /// <summary>
        /// Stages and Rewards start as empty tables so callers can add to them without a null
        /// check. dungeonDiscoveryInfo and adventureDiscoveryInfo are not created here and stay
        /// null until they are assigned.
        /// </summary>
        public Quest()
        {
            Stages = new QuestStageList();
            Rewards = new ProbabilityItemList();
        }

        /// <summary>
        /// Looks TitleID up in Lang. An unknown id gives the fallback text "Wrong string id", and a
        /// null Lang.list gives TitleID itself.
        /// </summary>
        public override string Title
        {
            get
            {
                return Lang.stringWithStringId(TitleID);
            }
        }

    }

    [TableDb("questStages", typeof(QuestStage))]
    [TypeConverter(typeof(JSONTableConverter<QuestStageList, QuestStage>))]
    public class QuestStageList : DbTable<QuestStage>
    {
    }

    [TypeConverter(typeof(JSONClassConverter<QuestStage>))]
    public class QuestStage : DbBase
    {
        [Db("mlst")]
        public MonsterRefList monsters { get; set; }
        [Db("mmms")]
        public int maxMonstersCount { get; set; }
        /// <summary>
        /// A new stage starts with no monsters and a maxMonstersCount of 5. The cap is only stored
        /// here and is not checked against the size of monsters.
        /// </summary>
        public QuestStage()
        {
            monsters = new MonsterRefList();
            maxMonstersCount = 5;
        }
    }

    [TypeConverter(typeof(JSONTableConverter<ProbabilityMonsterList, ProbabilityMonster>))]
    [TableDb("probabilityMonsters", typeof(ProbabilityMonster))]
    public class ProbabilityMonsterList : DbTable<ProbabilityMonster>
    {
    }

    /// <summary>
    /// Has no stored fields of its own.
    /// </summary>
    public class QuestMap : DbBase
    {
    }

    [TypeConverter(typeof(JSONTableConverter<WaypointList, Waypoint>))]
    [TableDb("waypoints", typeof(Waypoint))]
    public class WaypointList : DbTable<Waypoint>
    {
    }

    [TypeConverter(typeof(JSONClassConverter<Waypoint>))]
    public class Waypoint : DbEntity
    {
        /// <summary>
        /// Waypoints nest: children holds further Waypoints. It starts empty, so a leaf has zero
        /// children rather than null.
        /// </summary>
        [Db("nodes")]
        public WaypointList children { get; set; }
        [Db("x")]
        public int LocationX { get; set; }
        [Db("y")]
        public int LocationY { get; set; }
        [Db("t")]
        public EncounterType EncounterType { get; set; }

        public Waypoint()
        {
            children = new WaypointList();
        }

    }

    [TableDb("conditions", typeof(QuestCondition))]
    [TypeConverter(typeof(JSONTableConverter<QuestConditionList, QuestCondition>))]
    public class QuestConditionList : DbTable<QuestCondition>
    {
    }

    [TableDb("conditions", "Quest conditions")]
    [TypeConverter(typeof(JSONClassConverter<QuestCondition>))]
    public class QuestCondition : DbEntity
    {
        [Db("cos")]
        public ConditionList conditions { get; set; }
        [Db("cid")]
        public String questId { get; set; }

        /// <summary>
        /// conditions starts empty so it can be filled without a null check; questId stays null
        /// until it is set.
        /// </summary>
        public QuestCondition()
        {
            conditions = new ConditionList();
        }
    }
}
