/*
 * Describes the answer to a break-confirm request: one inventory item read from the "ditem" key,
 * which the empty constructor leaves null.
 */
using System.ComponentModel;
using Saga.Database;

public class RequestBreakInventoryItemConfirm
{
    [TypeConverter(typeof(JSONClassConverter<BreakInventoryItemConfirmResult>))]
    public class BreakInventoryItemConfirmResult : DbBase
    {
        public BreakInventoryItemConfirmResult()
        {
        }
        [Db("ditem")]
        public InventoryItemInfo item { get; set; }
    }
}
