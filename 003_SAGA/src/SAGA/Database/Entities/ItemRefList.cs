/*
 * ItemRefList keeps item counts keyed by itemID, merging additions into existing entries and
 * dropping entries whose count runs out.
 */
using System.ComponentModel;
using Saga.Security;

namespace Saga.Database.Entities
{
    [TableDb("itemRefs", typeof(ItemRef)), TypeConverter(typeof(JSONTableConverter<ItemRefList, ItemRef>))]
    public class ItemRefList : DbTable<ItemRef>
    {
        /// <summary>
        /// Merges into the first entry with the same itemID by adding counts and returns that
        /// entry. The passed object is then not stored, so its Level and GeneratedEquippment are
        /// lost.
        /// </summary>
        public ItemRef AddItem(ItemRef itemRefToAdd) {
            ItemRef ir = this.Find(x => x.itemID == itemRefToAdd.itemID );
            if (ir == null) {
                Add(itemRefToAdd) ;
                return  itemRefToAdd;
            } else {
                ir.itemCount += itemRefToAdd.itemCount;
                return ir;
            }
        }

        /// <summary>
        /// Unknown ids are ignored. Removing 5 from a count of 3 gives -2, which is at or below
        /// zero, so the entry is removed.
        /// </summary>
        public void RemoveItem(ItemRef itemRefToRem) {
            ItemRef ir = this.Find(x=> x.itemID==itemRefToRem.itemID);
            if (ir != null) {
                ir.itemCount -= itemRefToRem.itemCount;
                if (ir.itemCount <= 0)
                {
                    Remove(ir);
                }
            }
        }

        public ItemRef AddItem(string itemID, int count)
        {
            return AddItem(new ItemRef(itemID, count));
        }

        public void RemoveItem(string itemID, int count)
        {
            ItemRef ir = this.Find(x => x.itemID == itemID);
            if (ir != null)
            {
                ir.itemCount -= count;
                if (ir.itemCount <= 0)
                {
                    Remove(ir);
                }
            }
        }
    }
}
