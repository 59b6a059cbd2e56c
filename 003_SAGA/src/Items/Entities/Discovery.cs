/*
 * Discovery records one thing a player has found, keyed by a DiscoveryType and an item id. It can
 * also carry dungeon, floor or adventure details and a player id. DiscoveryList looks records up
 * by type and id, and discover adds a record only when no match exists, which keeps one record per
 * key when all adds go through it.
 */
using System;
using System.ComponentModel;
using Saga.Common;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<Discovery>))]
    public class Discovery : DbBase 
    {
        public enum DiscoveryType : int
        {
            None = 0,
            Enemy = 1, Unit = 2, Location = 3, Event = 4, Region = 5, Quest = 6, 
            Waypoint = 7, Floor = 8, Recipe = 9, Collection = 10, DungeonUpgrade = 11
        }

        [Db("type")] public DiscoveryType Type { get; set; }
        [Db("itemId")] public SafeString ItemId { get; set; }
        [Db("extra")] public SafeInt extraInfo { get; set; }
        [Db("dungeonInfo")] public DungeonDiscoveryInfo dungeonInfo { get; set; }
        [Db("floorInfo")] public DungeonFloor floorInfo { get; set; }
        [Db("adventureInfo")] public AdventureDiscoveryInfo adventureInfo { get; set; }
        [Db("pid")] public SafeString playerId { get; set; }

        /// <summary>
        /// The parameterless default is Enemy, not None, with an empty item id. The detail objects
        /// stay null.
        /// </summary>
        public Discovery()
        {
            Type = DiscoveryType.Enemy;
            ItemId = "";
        }

        public Discovery(DiscoveryType type, string iid)
        {
            Type = type;
            ItemId = iid;
        }

        public override string Title
        {
            get
            {
                return Type.ToString();
            }
        }

    }

    [TypeConverter(typeof(JSONTableConverter<DiscoveryList, Discovery>))]
    [TableDb("discoveries", typeof(Discovery))]
    public class DiscoveryList : DbTable<Discovery>
    {
        /// <summary>
        /// Simply reports whether find returns a record.
        /// </summary>
        public bool isDiscovered(Discovery.DiscoveryType type, string iid)
        {
            var discovery = find(type, iid);
            if (discovery != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans linearly and returns the first record whose type and item id both match, or null
        /// when none does.
        /// </summary>
        public Discovery find(Discovery.DiscoveryType type, string iid)
        {
            foreach(Discovery discovery in this)
            {
                if (discovery.Type == type && iid == discovery.ItemId)
                    return discovery;
            }
            return null;
        }

        /// <summary>
        /// Get-or-add: a repeated call with the same type and id returns the record the first call
        /// created, instead of adding another one.
        /// </summary>
        public Discovery discover(Discovery.DiscoveryType type, string iid)
        {
            var discovery = find(type, iid);
            if (discovery == null)
            {
                discovery = new Discovery(type, iid);
                Add(discovery);
            }
            return discovery;
        }
    }

}
