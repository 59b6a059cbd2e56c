/*
 * Square is an entity at integer coordinates stored as x and y, and SquareList is the "squares"
 * table.
 */
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TypeConverter(typeof(JSONClassConverter<Square>))]
    public class Square : DbEntity
    {
        [Db("x")]
        public int LocationX { get; set; }

        [Db("y")]
        public int LocationY { get; set; }
    }

    [TypeConverter(typeof(JSONTableConverter<SquareList, Square>))]
    [TableDb("squares", typeof(Square))]
    public class SquareList : DbTable<Square>
    { }
}
