/*
 * Describes the server's answer to a request to break an inventory item. The type converter ties
 * the result class to JSON, and each property is read from the key named in its Db attribute:
 * cost, money, success flag, item text and id, and the rewards list.
 */
using System.ComponentModel;
using Saga.Database;
using Saga.Security;

public class RequestBreakInventoryItem
{
    [TypeConverter(typeof(JSONClassConverter<BreakInventoryItemResult>))]
    public class BreakInventoryItemResult : DbBase
    {
        /// <summary>
        /// Creates the Safe wrappers and the rewards list up front so they are non-null before any
        /// parsing. itemName, itemDescription and itemId start out null.
        /// </summary>
        public BreakInventoryItemResult()
        {
            totalCost = new SafeInt();
            totalMoneyPlayerHas = new SafeInt();
            success = new SafeBool();
            rewards = new InventoryItemInfoList();
        }
        [Db("cost")]
        public SafeInt totalCost { get; set; }

        [Db("money")]
        public SafeInt totalMoneyPlayerHas { get; set; }

        [Db("success")]
        public SafeBool success { get; set; }

        [Db("name")]
        public string itemName { get; set; }

        [Db("desc")]
        public string itemDescription { get; set; }

        [Db("iid")]
        public SafeString itemId { get; set; }

        [Db("rewards")]
        public InventoryItemInfoList rewards { get; set; }
    }
}
