/*
 * Describes the answer to an unequip request. It holds the resulting units under "units" (empty at
 * first) and the squad title under "squadName".
 */
using System.ComponentModel;
using Saga;
using Saga.Database;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;

public class RequestUnequipItem
{
    [TypeConverter(typeof(JSONClassConverter<UnequipItemResult>))]
    public class UnequipItemResult : DbBase
    {
        public UnequipItemResult()
        {
            units = new UnitInfoList();
        }
        [Db("units")]
        public UnitInfoList units { get; set; }
        [Db("squadName")]
        public string squadTitle { get; set; }
    }
}
