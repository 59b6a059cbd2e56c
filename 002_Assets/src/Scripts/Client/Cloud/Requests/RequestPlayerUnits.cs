/*
 * Describes the answer listing the player's units. It holds "units", which starts empty, and
 * "squadName", which starts null.
 */
using System.ComponentModel;
using Saga.Database;

public class RequestPlayerUnits
{
    [TypeConverter(typeof(JSONClassConverter<PlayerUnitsResult>))]
    public class PlayerUnitsResult : DbBase
    {
        public PlayerUnitsResult()
        {
            units = new UnitInfoList();
        }
        [Db("units")]
        public UnitInfoList units { get; set; }
        [Db("squadName")]
        public string squadTitle { get; set; }
    }
}
