/*
 * Location is a map point with X, Y and R values, a skin, and lists of drops, traps, quests and
 * enemies; LocationList is the "locations" table.
 */
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("locations", "Locations")]
    [TypeConverter(typeof(JSONClassConverter<Location>))]
    public class Location : DbEntity
    {
        [Db("tid", true, true)]
        public string TitleID { get; set; }
        [Db("did", false, true)]
        public string DescriptionID { get; set; }

        [Db("x")]
        public float X { get; set; }

        [Db("y")]
        public float Y { get; set; }

        [Db("r")]
        public float R { get; set; }

        [Db("skin")]
        public string skin { get; set; }

        [Db("drop")]
        public ProbabilityItemList drop { get; set; }

        [Db("traps")]
        public SkillRefList traps { get; set; }

        [Db("quests")]
        public DungeonQuestRefList quests { get; set; }

        [Db("enemies")]
        public ProbabilityMonsterList enemies { get; set; }

        /// <summary>
        /// Title looks TitleID up through Lang instead of returning the id.
        /// </summary>
        public override string Title
        {
            get { return Lang.stringWithStringId(TitleID); }
        }

        /// <summary>
        /// All four lists start empty, so callers can add entries without creating the lists first.
        /// </summary>
        public Location() {
            drop = new ProbabilityItemList();
            enemies = new ProbabilityMonsterList();
            traps = new SkillRefList();
            quests = new DungeonQuestRefList();
        }
        
    }

    [TableDb("locations", typeof(Location)), TypeConverter(typeof(JSONTableConverter<LocationList, Location>))]
    public class LocationList : DbTable<Location>
    { }
}
