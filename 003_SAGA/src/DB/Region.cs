/*
 * Stores a map region: localized title and description ids, a float position, a skin string and a
 * LocationRefList of the locations it contains. The constructor creates Locations empty. Title
 * resolves TitleID through Lang on every read and falls back the way Lang does when the id is
 * missing.
 */
using System.ComponentModel;
using Saga.Database;

namespace Saga.Database.Entities
{
    using Saga.Common;

    [TableDb("regions", "Regions")]
    [TypeConverter(typeof(JSONClassConverter<Region>))]
    public class Region : DbEntity
    {
        [Db("tid", true, true)]
        public string TitleID { get; set; }
        [Db("did", false, true)]
        public string DescriptionID { get; set; }
        [Db("x")]
        public float X { get; set; }
        [Db("y")]
        public float Y { get; set; }
        [Db("skin")]
        public string skin { get; set; }
        [Db("locs")]
        public LocationRefList Locations { get; set; }

        public override string Title
        {
            get
            {
                return Lang.stringWithStringId(TitleID);
            }
        }

        public Region()
        {
            Locations = new LocationRefList();
        }
    }

    [TableDb("regions", typeof(Region))]
    [TypeConverter(typeof(JSONTableConverter<RegionList, Region>))]
    public class RegionList : DbTable<Region>
    {
    }

}
