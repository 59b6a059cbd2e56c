/*
 * Character is an Actor stored in the "characters" table, and CharacterList is the table type for
 * it.
 */
using System.ComponentModel;
using Saga.Common;
using Saga.Security;


namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<Character>))]
    [TableDb("characters", "Characters")]
	public class Character : Actor
    {
        /// <summary>
        /// base() runs first and sets every Actor default, so the fraction written here replaces
        /// the inherited one.
        /// </summary>
        public Character() : base() {
            Fraction = Fractions.Unit;
        }
    }

    [TypeConverter(typeof(JSONTableConverter<CharacterList, Character>))]
    [TableDb("characters", typeof(Character))]
    public class CharacterList : DbTable<Character>
    {
    }

}
