/*
 * Player holds one account's persisted state: identity, login times, building levels, currencies,
 * units, team and effects, plus the ids of separately stored inventory, vault and discovery
 * documents. Most numbers use the Safe wrapper types. Play time is kept as a TimeSpan but stored
 * as text through timePlayedString. The constructor gives a new player level 1, zero currencies
 * and empty collections.
 */
namespace Saga.Database.Entities {
    using System;
    using System.ComponentModel;
    using Saga.Security;
    using UnityEngine;

    [TableDb("players", "Players"), TypeConverter(typeof(JSONClassConverter<Player>))]
    public class Player : DbEntity {
        [Db("name")] public SafeString Name { get; set; }
        [Db("fid")] public SafeString FacebookID { get; set; }
        [Db("pswd")] public SafeString Password { get; set; }
        [Db("img")] public string ProfileImage { get; set; }

        [Db("registerDate")] public DateTime registerDate { get; set; }
        [Db("lastLoginDate")] public DateTime lastLoginDate { get; set; }
        [Db("lastLogoutDate")] public DateTime lastLogoutDate { get; set; }

        [Db("trapImmLeft")] public DateTime trapImmunityAppliedTime { get; set; }

        /// <summary>
        /// Not stored directly; timePlayedString carries this value to and from the database.
        /// </summary>
        public TimeSpan timePlayed;
        /// <summary>
        /// Written with TimeSpan.ToString, so 1 day 2 hours 3 minutes becomes "1.02:03:00". On
        /// read, text that TimeSpan cannot parse sets play time to zero instead of throwing.
        /// </summary>
        [Db("timePlayed")] public SafeString timePlayedString {
            get {
                return timePlayed.ToString();
            }
            set {
                TimeSpan playedTime;
                if(TimeSpan.TryParse(value, out playedTime)) {
                    timePlayed = playedTime;
                }
                else {
                    timePlayed = TimeSpan.Zero;
                }
            }
        }

        // Player specific data stored in backEnd
        [Db("inventory")] public SafeString InventoryDocumentId { get; set; }

        [Db("inventoryLevel")] public SafeInt InventoryLevel { get; set; }
        [Db("blacksmithLevel")] public SafeInt BlacksmithLevel { get; set; }
        [Db("blacksmithMax")] public SafeInt BlacksmithMax { get; set; }
        [Db("vaultLevel")] public SafeInt VaultLevel { get; set; }
        [Db("libraryLevel")] public SafeInt LibraryLevel { get; set; }
        [Db("pvpLevel")] public SafeInt PvPLevel { get; set; }
        [Db("stamina")] public SafeFloat Stamina { get; set; }
        [Db("exp")] public float Experience { get; set; }
        [Db("lvl")] public int Level { get; set; }
        [Db("honorPts")] public SafeInt HonorPts { get; set; }

        [Db("gems")] public SafeInt Gems { get; set; }
        [Db("coins")] public SafeInt Coins { get; set; }

        [Db("units")] public UnitList Units { get; set; }

        [Db("team")] public Team Team { get; set; }

        [Db("friends")] public string Friends { get; set; }

        /// <summary>
        /// Alias for InventoryDocumentId with no Db attribute, so it adds no stored field.
        /// </summary>
        public string InventoryDocId { get { return InventoryDocumentId; } set { InventoryDocumentId = value; } }

        [Db("vault")] public string VaultDocId { get; set; }

        [Db("discovery")] public string DiscoveriesDocId { get; set; }

        [Db("effects")] 
        public PersistentActionList Effects { get; set; }

        /// <summary>
        /// Dates use local DateTime.Now. trapImmunityAppliedTime keeps the default DateTime, and
        /// the vault and discovery ids stay null.
        /// </summary>
        public Player() {
            registerDate = System.DateTime.Now;
            lastLoginDate = System.DateTime.Now;
            lastLogoutDate = System.DateTime.Now;
            InventoryDocumentId = "";
            Stamina = 0f;
            Experience = 0f;
            Level = 1;

            InventoryLevel = 0;
            BlacksmithLevel = 0;
            VaultLevel = 0;
            LibraryLevel = 0;
            PvPLevel = 0;
            HonorPts = 0;
            Gems = 0;
            Coins = 0;

            Units = new UnitList();
            Team = new Team();

            Friends = "";

            Effects = new PersistentActionList();
        }

        public override string Title
        {
            get { return Name; }
        }
    }

    [TableDb("players", typeof(Player)), TypeConverter(typeof(JSONTableConverter<PlayerList, Player>))]
    public class PlayerList : DbTable<Player>
    { }
}
