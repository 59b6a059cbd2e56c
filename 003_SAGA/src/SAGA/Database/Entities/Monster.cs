/*
 * Monster is an Actor whose constructor sets Fraction to Monster; MonsterList holds the "monsters"
 * table.
 */
using System.ComponentModel;
using Saga.Security;
using Saga.Common;

namespace Saga.Database.Entities
{
    [TableDb("monsters", "Monsters"), TypeConverter(typeof(JSONClassConverter<Monster>))]
    public class Monster : Actor
    {
        public Monster()
        {
            Fraction = Fractions.Monster;
        }
    }

    [TableDb("monsters", typeof(Monster)), TypeConverter(typeof(JSONTableConverter<MonsterList, Monster>))]
    public class MonsterList : DbTable<Monster>
    { }
}
