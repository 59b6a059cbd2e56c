/*
 * Models player units and the state that stays on them between battles. UnitList holds full Unit
 * records and UnitRefList holds only unit ids; both add and remove by a linear search on that id,
 * so adding an id that is already present does nothing. Each Unit keeps per-slot equipment, a
 * PersistentStatList of accumulated stat changes and a PersistentActionList of timed effects.
 * Adding an action similar to one already held extends the existing one instead of stacking a
 * copy. PersistentAction measures remaining time against a now value the caller passes in, so
 * nothing here reads the clock itself.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Common;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("unitRefs", typeof(UnitRef))]
    [TypeConverter(typeof(JSONTableConverter<UnitRefList, UnitRef>))]
    public class UnitRefList : DbTable<UnitRef>
    {
        /// <summary>
        /// Scans in list order and returns the first ref whose unitID equals unitId by string
        /// equality, or null when none matches or the list is empty.
        /// </summary>
        public UnitRef findUnitWithId(string unitId)
        {
            foreach (var entry in this)
            {
                if (entry.unitID == unitId)
                {
                    return entry;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds a ref only when none exists for this id. The new ref keeps its default Slot, so the
        /// slot has to be set separately.
        /// </summary>
        public void addUnit(Unit unit)
        {
            var unitRef = this.findUnitWithId((string)unit.Id);
            if (unitRef == null)
            {
                unitRef = new UnitRef();
                unitRef.unitID = (string)unit.Id;
                Add(unitRef);
            }
        }

        /// <summary>
        /// Removes only the first matching ref; an unknown id does nothing.
        /// </summary>
        public void removeUnit(string unitId)
        {
            UnitRef unitRef = this.findUnitWithId(unitId);
            if (unitRef != null)
            {
                Remove(unitRef);
            }
        }
    }

    [TableDb("units", typeof(Unit))]
    [TypeConverter(typeof(JSONTableConverter<UnitList, Unit>))]
    public class UnitList : DbTable<Unit>
    {
        /// <summary>
        /// Casts each entry's SafeString Id to string before comparing, and returns null when
        /// nothing matches.
        /// </summary>
        public Unit findUnitWithId(string unitId)
        {
			foreach (var entry in this)
			{
				if((string)entry.Id == unitId)
				{
					return entry;
				}
			}
			return null;
        }
        /// <summary>
        /// If a unit with the same Id is already present, the existing object stays and the
        /// argument is dropped without any signal. Two Unit objects sharing an Id therefore never
        /// both get in through this method.
        /// </summary>
        public void addUnit(Unit unit)
        {
			var obj = this.findUnitWithId((string)unit.Id);
			if(obj == null)
			{
				this.Add(unit);
			}
        }
        /// <summary>
        /// Removes the first unit with this id; an unknown id does nothing.
        /// </summary>
        public void removeUnit(string unitId)
        {
			var obj = this.findUnitWithId(unitId);
			if(obj != null)
			{
				this.Remove(obj);
			}
        }
    }

    [TableDb("unitRefs", "Unit references")]
    [TypeConverter(typeof(JSONClassConverter<UnitRef>))]
    public class UnitRef : DbBase
    {
        [Db("unitId", "units", false)]
        public string unitID { get; set; }
        [Db("slot")]
        public Slots Slot { get; set; }
    }

    [TableDb("units", "Units")]
    [TypeConverter(typeof(JSONClassConverter<Unit>))]
    public class Unit : DbEntity
    {
        public enum BossType { None = 0, Boss = 2 }    // as MonsterInfo.bossType holds it
        [Db("cid", "characters", false)]
        public string CharacterID { get; set; }
        [Db("exp")]
        public float Experience { get; set; }
        [Db("lvl")]
        public int Level { get; set; }
        [Db("alive")]
        public bool IsAlive { get; set; }
        [Db("eq_items")]
        public Item.EquippmentInfoList EquippedItems { get; set; }
        [Db("pud")]
        public PersistentStatList PersistentStats { get; set; }
        [Db("pal")]
        public PersistentActionList PersistentActions { get; set; }

        /// <summary>
        /// Returns the item id stored for the slot, or null if the slot was never set. A slot set
        /// to null also returns null, so the two cases look alike.
        /// </summary>
        public string getEquippedItem(EquippmentSlot slot)
        {
            var item = EquippedItems.findBySlot(slot);
            return item == null ? null : item.EquippmentItemId;
        }

        /// <summary>
        /// Works as an upsert keyed by slot. The first call for a slot appends a new EquippmentInfo
        /// and later calls overwrite its item id. Passing null clears the id but leaves the entry
        /// in the list.
        /// </summary>
        public void setEquippedItem(EquippmentSlot slot, string itemId)
        {
            var item = EquippedItems.findBySlot(slot);
            if (item == null)
            {
                item = new Item.EquippmentInfo();
                item.EquippmentSlot = slot;
                EquippedItems.Add(item);
            }
            item.EquippmentItemId = itemId;
        }

        /// <summary>
        /// Every new Unit gets a fresh GUID string as its Id, an empty CharacterID and empty
        /// equipment, stat and action lists, and starts alive. Level and Experience stay 0.
        /// </summary>
        public Unit()
        {
            Id = (SafeString)Guid.NewGuid().ToString();
            CharacterID = "";
            EquippedItems = new Item.EquippmentInfoList();
            PersistentActions = new PersistentActionList();
            PersistentStats = new PersistentStatList();
            IsAlive = true;
        }

        /// <summary>
        /// Returns the raw CharacterID, not a localized string, so a fresh unit's title is empty.
        /// </summary>
        public override string Title
        {
            get
            {
                return CharacterID;
            }
        }
    }

    [TypeConverter(typeof(JSONTableConverter<PersistentStatList, PersistentStat>))]
    public class PersistentStatList : DbTable<PersistentStat>
    {
        /// <summary>
        /// Returns the first entry for stat, or null.
        /// </summary>
        public PersistentStat find(SkillStats stat)
        {
            foreach (var sta in this)
            {
                if (sta.Stat == stat)
                    return sta;
            }
            return null;
        }

        /// <summary>
        /// Adds v to the stat's running total, first creating an entry at 0 if none exists. For
        /// example, adding 3 and then 2 to an absent stat leaves one entry with Value 5; a negative
        /// v subtracts.
        /// </summary>
        public void addStatValue(SkillStats stat, float v)
        {
            PersistentStat entry = null;
            foreach (var sta in this)
            {
                if (sta.Stat == stat)
                {
                    entry = sta;
                    break;
                }
            }

            if (entry == null)
            {
                entry = new PersistentStat();
                entry.Stat = stat;
                this.Add(entry);
            }

            entry.Value += v;
        }
        /// <summary>
        /// Uses the same lookup and create step as addStatValue but overwrites Value with v instead
        /// of adding to it.
        /// </summary>
        public void setStatValue(SkillStats stat, float v)
        {
            PersistentStat entry = null;
            foreach (var sta in this)
            {
                if (sta.Stat == stat)
                {
                    entry = sta;
                    break;
                }
            }

            if (entry == null)
            {
                entry = new PersistentStat();
                entry.Stat = stat;
                this.Add(entry);
            }

            entry.Value = v;
        }

        /// <summary>
        /// Keeps calling find until it returns null, so every entry for the stat is removed,
        /// including duplicates added directly through Add.
        /// </summary>
        public void removeStat(SkillStats stat)
        {
            for (var entry = find(stat); entry != null; entry = find(stat))
            {
                this.Remove(entry);
            }
        }
    }

    [TypeConverter(typeof(JSONClassConverter<PersistentStat>))]
    public class PersistentStat : DbBase
    {
        [Db("sta")]
        public SkillStats Stat { get; set; }
        [Db("val")]
        public float Value { get; set; }
    }


    [TypeConverter(typeof(JSONTableConverter<PersistentActionList, PersistentAction>))]
    public class PersistentActionList : DbTable<PersistentAction>
    {
        /// <summary>
        /// Two actions count as similar when Effect, Stats and Relation all compare equal with ==.
        /// Find returns the first such entry, or null.
        /// </summary>
        public PersistentAction findSimilarPersistentAction(PersistentAction pa)
        {
            return this.Find(x => x.Effect == pa.Effect && x.Stats == pa.Stats && x.Relation == pa.Relation);
        }

        /// <summary>
        /// A merge adds the incoming ticks to the existing entry, so 3 ticks plus 2 gives 5. The
        /// incoming object's other fields, such as AppliedOn, its title and its icon, are not
        /// copied.
        /// </summary>
        public void addPersistentAction(PersistentAction pa)
        {
            PersistentAction similarPa = findSimilarPersistentAction(pa);
            if (similarPa != null)
            {
                similarPa.Ticks += pa.Ticks;
            }
            else
            {
                this.Add(pa);
            }
        }
    }

    [TypeConverter(typeof(JSONClassConverter<PersistentAction>))]
    public class PersistentAction : Action
    {
        [Db("star")]
        public DateTime AppliedOn { get; set; }

        [Db("patid")]
        public string PersistentTitleId { get; set; }
        [Db("padid")]
        public string PersistentDescriptionId { get; set; }
        [Db("paic")]
        public string PersistentIcon { get; set; }

        /// <summary>
        /// Time elapsed since AppliedOn; this is negative if now is earlier than AppliedOn.
        /// </summary>
        public TimeSpan getTimePassed(DateTime now)
        {
            return now - AppliedOn;
        }
        /// <summary>
        /// RealDuration minus the elapsed time. For example, a 10 minute duration applied 12
        /// minutes ago gives minus 2 minutes.
        /// </summary>
        public TimeSpan getTimeLeft(DateTime now)
        {
            return RealDuration - getTimePassed(now);
        }
        /// <summary>
        /// Counts as finished only once the time left is strictly below zero, so at exactly zero
        /// the action is still running.
        /// </summary>
        public bool isFinished(DateTime now)
        {
            return this.getTimeLeft(now) < TimeSpan.Zero;
        }
        /// <summary>
        /// These overrides make the action report its own stored title, description and icon
        /// instead of the inherited ones; both icon sizes return the same PersistentIcon.
        /// </summary>
        public override string getTitleId()
        {
            return PersistentTitleId;
        }
        public override string getDescriptionId()
        {
            return PersistentDescriptionId;
        }
        public override string getSmallIcon()
        {
            return PersistentIcon;
        }
        public override string getBigIcon()
        {
            return PersistentIcon;
        }
    }
}

namespace Saga.Common
{
    public enum EncounterType
    {
        None = 0,
        Loot = 1,
        Trap = 2,
        Monsters = 3,
        Floor = 4,
        /// <summary>
        /// The lower-case and singular aliases share values with the five main members; for example
        /// Chest, treasure and Loot are all 1.
        /// </summary>
        empty = None, Chest = Loot, treasure = Loot, trap = Trap, Monster = Monsters, battle = Monsters,
    }
}
