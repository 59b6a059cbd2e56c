/*
 * ItemRef points to an item by id and carries a count, a level and a generated-equipment string.
 */
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("itemRefs", "Item references"), TypeConverter(typeof(JSONClassConverter<ItemRef>))]
    public class ItemRef : DbEntity
    {
        [Db("itemId", "items", false)]
        public string itemID { get; set; }
        [Db("count")]
        public int itemCount { get; set; }
        [Db("lvl")]
        public int Level { get; set; }
        [Db("lvls")]
        public string GeneratedEquippment { get; set; }
        
        public ItemRef()
        {
            GeneratedEquippment = "";
        }

        /// <summary>
        /// Sets Level to 1, while the parameterless constructor leaves it at 0; both start
        /// GeneratedEquippment as an empty string.
        /// </summary>
        public ItemRef(string iid, int icnt ) {
            GeneratedEquippment = "";
            itemID = iid;
            itemCount = icnt;
            Level = 1;
        }
    }
}
