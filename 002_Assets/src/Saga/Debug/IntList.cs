/*
 * Wraps one integer in a Db-mapped record under key "val" and declares a table of these records,
 * with JSON converters for both.
 */
using Saga.Database;
using System.ComponentModel;

[TypeConverter(typeof(JSONClassConverter<Int>))]
public class Int : DbBase
{
    public Int()
    {

    }

    public Int(int val)
    {
        this.val = val;
    }

    [Db("val")]
    public int val
    {
        get;
        set;
    }
}

[TypeConverter(typeof(JSONTableConverter<IntList, Int>))]
public class IntList : DbTable<Int>
{

}
