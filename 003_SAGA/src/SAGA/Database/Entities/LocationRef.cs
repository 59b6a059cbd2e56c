/*
 * LocationRef holds one location id, and LocationRefList is the table of such references,
 * registered as "locationRefs".
 */
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("locationRefs", "Location references"),
    TypeConverter(typeof(JSONClassConverter<LocationRef>))]
    public class LocationRef : DbBase
    {
        [Db("lid", "locations", false)]
        public string LocationID { get; set; }
    }

    [TableDb("locationRefs", typeof(LocationRef)),
    TypeConverter(typeof(JSONTableConverter<LocationRefList, LocationRef>))]
    public class LocationRefList : DbTable<LocationRef>
    {
    }
}
