/*
 * Describes the answer carrying updated unit stats: the unit list under the "units" key, created
 * empty.
 */
using System.ComponentModel;
using Saga.Database;

public class RequestUpdateUnitStats
{
    [TypeConverter(typeof(JSONClassConverter<UnitInfoClass>))]
    public class UnitInfoClass : DbBase
    {
        public UnitInfoClass()
        {
            units = new UnitInfoList();
        }
        [Db("units")]
        public UnitInfoList units { get; set; }
    }
}
