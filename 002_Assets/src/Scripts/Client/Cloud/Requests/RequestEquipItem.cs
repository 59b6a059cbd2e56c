/*
 * Describes the answer to an equip request. It holds the updated units under "units" and the squad
 * title under "squadName"; units starts as an empty list and the title as null.
 */
using System.ComponentModel;
using Saga;
using Saga.Database;
using SimpleJSON;
using com.shephertz.app42.paas.sdk.csharp;

public class RequestEquipItem
{
    [TypeConverter(typeof(JSONClassConverter<EquipItemResult>))]
    public class EquipItemResult : DbBase
    {
        public EquipItemResult()
        {
            units = new UnitInfoList();
        }
        [Db("units")]
        public UnitInfoList units { get; set; }
        [Db("squadName")]
        public string squadTitle { get; set; }
    }
}
