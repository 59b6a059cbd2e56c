/*
 * Describes monsters for quest data. MonsterRef names a monster by id, level and suffix, and its
 * refType holds None, Random or Selected. ProbabilityMonster pairs one MonsterRef with an integer
 * probability. Each class and the list is bound to JSON through its TypeConverter attribute, and
 * MonsterRefList is the table type a QuestStage keeps its monsters in.
 */
using System;
using System.ComponentModel;
using Saga.Database;

namespace Saga.Common
{
    public enum MonsterRefType
    {
        None = 0,
        Random = 1,
        Selected = 2
    }
}

namespace Saga.Database.Entities
{
    using Saga.Common;

    [TypeConverter(typeof(JSONClassConverter<MonsterRef>))]
    public class MonsterRef : DbBase
    {
        [Db("mrft")]
        public MonsterRefType refType { get; set; }
        [Db("mid")]
        public string monsterId { get; set; }
        [Db("mlvl")]
        public int level { get; set; }
        [Db("msuf")]
        public string monsterSuffix { get; set; }
    }

    [TypeConverter(typeof(JSONTableConverter<MonsterRefList, MonsterRef>))]
    [TableDb("monsterRefs", typeof(MonsterRef))]
    public class MonsterRefList : DbTable<MonsterRef>
    {
    }

    [TypeConverter(typeof(JSONClassConverter<ProbabilityMonster>))]
    public class ProbabilityMonster : DbBase
    {
        /// <summary>
        /// The nested MonsterRef is stored inside this record under the mnr key, and probability is
        /// a plain int with no range checked here.
        /// </summary>
        [Db("mnr")]
        public MonsterRef monster { get; set; }
        [Db("mprob")]
        public int probability { get; set; }
    }
}
