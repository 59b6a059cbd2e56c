/*
 * MonsterRef places a monster id in a slot with a type, level, ellitness and perks, and
 * MonsterRefList keeps these entries addressable by slot.
 */
namespace Saga.Database.Entities {
    using System.ComponentModel;
    using Saga.Common;
    using Saga.Security;

    [TypeConverter(typeof(JSONClassConverter<MonsterRef>))]
    public class MonsterRef : DbBase {
        [Db("mid")]
        public SafeString monsterId { get; set; }
        [Db("type")]
        public MonsterRefType monsterType { get; set; }
        [Db("slot")]
        public Slots monsterSlot { get; set; }
        [Db("perks")]
        public ActionList monsterPerks { get; set; }
        [Db("level")]
        public SafeInt monsterLevel { get; set; }
        [Db("ellitness")]
        public Ellitness monsterEllitness { get; set; }

        /// <summary>
        /// Perks start empty, ellitness starts at Common and the level starts at 1.
        /// </summary>
        public MonsterRef() {
            monsterPerks = new ActionList();
            monsterEllitness = Ellitness.Common;
            monsterLevel = 1;
        }
    }

    [TableDb("monsterRefs", typeof(MonsterRef)), TypeConverter(typeof(JSONTableConverter<MonsterRefList, MonsterRef>))]
    public class MonsterRefList : DbTable<MonsterRef> {
        /// <summary>
        /// Returns the first entry in the given slot, or null if no entry uses it.
        /// </summary>
        public MonsterRef getMonsterRef(Slots slot) {
            foreach(var monName in this) {
                if(monName.monsterSlot == slot) {
                    return monName;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the first entry with the same slot in place, or appends when none matches. A
        /// list filled only through this method therefore holds at most one entry per slot.
        /// </summary>
        public void setMonsterRef(MonsterRef mTemp) {
            for(int e = 0; e < Count; ++e) {
                var monName = base[e];
                if(monName.monsterSlot == mTemp.monsterSlot) {
                    base[e] = mTemp;
                    return;
                }
            }
            Add(mTemp);
            return;
        }
    }
}
