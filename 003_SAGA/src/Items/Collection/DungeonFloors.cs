/*
 * Models dungeon maps as grids of DungeonQuest cells, each found by its X and Y. A DungeonFloor
 * owns a DungeonQuestList of width × height cells. DungeonDiscoveryInfo holds a list of floors
 * plus level range, dates and progress, while AdventureDiscoveryInfo holds one floor. setSize
 * rebuilds a floor's cells, keeping old cells that still fit inside the new bounds.
 */
using System;
using System.ComponentModel;
using Saga.Common;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<DungeonQuest>))]
	public class DungeonQuest : DbEntity
    {
        [Db("status")] public QuestStatus status { get; set; }
        [Db("etyp")] public EncounterType EncounterType { get; set; }
        [Db("qid")]	public string questId { get; set; }
        [Db("wvs")]	public QuestStageList Stages { get; set; }
		[Db("nts")] public SkillRef NegativeTrapSkillRef {get; set; }
        [Db("itms")]	public ItemRefList Items { get; set; }
        [Db("qp")] public int QP { get; set; }
        [Db("qx")] public int X { get; set; }
        [Db("qy")] public int Y {get; set; }
        [Db("exp")] public SafeFloat experience { get; set; }

        /// <summary>
        /// For EncounterType None, X 2, Y 3 and Id "q1", this gives "None-2x3:q1".
        /// </summary>
        public override string Title
        {
            get
            {
                return EncounterType + "-" + X + "x" + Y + ":" + Id;
            }
        }

        [Db("mandatory")]	public bool isMandatory { get; set; }

        /// <summary>
        /// Gives the list and skill-reference properties non-null starting values, so a fresh quest
        /// can be filled in without null checks.
        /// </summary>
        public DungeonQuest() : base()
        {
            Stages = new QuestStageList();
            NegativeTrapSkillRef = new SkillRef();
            Items = new ItemRefList();
            experience = default(SafeFloat);
        }

    }

    [TypeConverter(typeof(JSONClassConverter<DungeonQuestRef>))]
    public class DungeonQuestRef : DbBase
    {
        [Db("questID")] public string questID {get; set;}
    }

    [TypeConverter(typeof(JSONTableConverter<DungeonQuestRefList, DungeonQuestRef>))]
    public class DungeonQuestRefList : DbTable<DungeonQuestRef>
    {

    }

    [TypeConverter(typeof(JSONTableConverter<DungeonQuestList, DungeonQuest>))]
    [TableDb("dungeonQuests", typeof(DungeonQuest))]
    public class DungeonQuestList : DbTable<DungeonQuest>
    {
        public override void OnParseFinished()
        {
            base.OnParseFinished();
        }

        public override void OnParseStarted()
        {
            base.OnParseStarted();
        }
    }

    [TypeConverter(typeof(JSONClassConverter<DungeonFloor>))]
    public class DungeonFloor : DbEntity
    {
        [Db("quests")] public DungeonQuestList dungeonQuests { get; set; }
        [Db("w")] public int width { get; set; }
        [Db("h")] public int height { get; set; }
		[Db("t")] public int ticks { get; set; }
        [Db("lastQuestID")] public string lastDungeonQuestID { get; set; }
        public DungeonFloor()
        {
            dungeonQuests = new DungeonQuestList();
        }

        /// <summary>
        /// Scans the list linearly and returns the first quest with matching coordinates. It
        /// returns null when no cell matches or when dungeonQuests is null.
        /// </summary>
        public DungeonQuest findQuestAt(int x, int y)
        {
            if (dungeonQuests != null)
            {
                foreach (DungeonQuest quest in dungeonQuests)
                {
                    if (quest.X == x && quest.Y == y)
                    {
                        return quest;
                    }
                }
            }
            return null;
        }

        public override string Title
        {
            get
            {
                return width + "x" + height;
            }
        }

        /// <summary>
        /// Rebuilds the grid with x in the outer loop and y in the inner loop, so cells are stored
        /// column by column. For example, resizing a 2×2 floor to 3×1 keeps (0,0) and (1,0),
        /// creates (2,0), and drops the y = 1 cells. questId is written only into newly created
        /// cells.
        /// </summary>
        public void setSize(int w, int h, string questId)
        {
			width = w; height = h;
            // The clone is what findQuestAt reads from below, because dungeonQuests is replaced on
            // the next line. Without it, the existing cells could not be found.
            DungeonFloor dungeonFloor = this.Clone<DungeonFloor>();
			dungeonQuests = new DungeonQuestList();
			for (int x = 0; x < w; x++)
			{
				for (int y = 0; y < h; y++)
				{
					var quest = dungeonFloor.findQuestAt(x, y);
					if (quest == null)
					{
						// A new cell is a blank, invisible, non-mandatory quest with QP 0 and
						// fresh lists.
						quest = new DungeonQuest();
						quest.X = x; quest.Y = y;
						quest.EncounterType = Common.EncounterType.None;
						quest.isMandatory = false;
						quest.Items = new ItemRefList();
						quest.NegativeTrapSkillRef = new SkillRef();
						quest.QP = 0;
						quest.questId = questId;
						quest.Stages = new QuestStageList();
						quest.status = QuestStatus.Invisible;
					}
					dungeonQuests.Add(quest);
				}
			}
		}

    }

    [TypeConverter(typeof(JSONTableConverter<DungeonFloorList, DungeonFloor>))]
    [TableDb("dungeonFloors", typeof(DungeonFloor))]
    public class DungeonFloorList : DbTable<DungeonFloor>
    {
    }

    [TypeConverter(typeof(JSONClassConverter<DungeonDiscoveryInfo>))]
    public class DungeonDiscoveryInfo : DbBase
    {
        [Db("floors")] public DungeonFloorList floors { get; set; }
        [Db("rewards")] public ItemRefList rewards { get; set; }
        [Db("minLvl")] public int minLevel { get; set; }
        [Db("maxLvl")] public int maxLevel { get; set; }
        [Db("started")] public DateTime dateStarted { get; set; }
        [Db("ended")] public DateTime dateEnded { get; set; }
        [Db("accessed")] public DateTime dateLastAccessed { get; set; }
        [Db("reached")] public int maxFloorReached { get; set; }
        [Db("current")] public int currentFloor { get; set; }
        [Db("lvl")] public int level { get; set; }
        /// <summary>
        /// The floor list starts with one empty floor, so it is never empty after construction.
        /// </summary>
        public DungeonDiscoveryInfo()
        {
            floors = new DungeonFloorList();
            floors.Add(new DungeonFloor());
            rewards = new ItemRefList();
        }
    }



    [TypeConverter(typeof(JSONClassConverter<AdventureDiscoveryInfo>))]
    public class AdventureDiscoveryInfo : DbBase
    {
        [Db("floor")] public DungeonFloor floor { get; set; }
        [Db("rewards")] public ItemRefList rewards { get; set; }
        [Db("minLvl")] public int minLevel { get; set; }
        [Db("maxLvl")] public int maxLevel { get; set; }
        [Db("started")] public DateTime dateStarted { get; set; }
        [Db("ended")] public DateTime dateEnded { get; set; }
        [Db("accessed")] public DateTime dateLastAccessed { get; set; }
        [Db("lvl")] public int level { get; set; }
        public AdventureDiscoveryInfo()
        {
            floor = new DungeonFloor();
            rewards = new ItemRefList();
        }
    }
}
