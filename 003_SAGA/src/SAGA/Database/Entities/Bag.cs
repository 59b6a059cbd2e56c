/*
 * Bag stores a list of item references under one player id and starts with an empty list, so items
 * can be added at once; its Title shows DocumentId, and BagList is a table of bags.
 */
namespace Saga.Database.Entities {
    using System.ComponentModel;
    using Saga.Common;
    using Saga.Security;

    [TypeConverter(typeof(JSONClassConverter<Bag>))]
    public class Bag : DbEntity {
        public string DocumentId { get; set; }
        [Db("pid")]
        public string PlayerId { get; set; }
        [Db("items")]
        public ItemRefList Items { get; set; }

        public Bag() {
            Items = new ItemRefList();
        }

        public override string Title
        {
            get { return DocumentId; }
        }
    }

    [TypeConverter(typeof(JSONTableConverter<BagList, Bag>))]
    public class BagList : DbTable<Bag> {
    }
}
