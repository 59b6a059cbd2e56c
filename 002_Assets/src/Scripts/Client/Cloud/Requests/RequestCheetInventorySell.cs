/*
 * Defines one sell entry (item id, count and a vault flag) and a table of such entries. Both are
 * mapped to JSON keys through Db attributes and the JSON converters.
 */
using System.ComponentModel;
using Saga.Database;
using Saga.Security;

[TypeConverter(typeof(JSONClassConverter<InventoryItemSellInfo>))]
public class InventoryItemSellInfo : DbBase
{
    public InventoryItemSellInfo()
    {
        itemId = new SafeString();
    }

    /// <summary>
    /// Assigns plain strings to itemId, so it depends on a conversion from string to SafeString.
    /// The parameterless constructor instead starts itemId as an empty SafeString.
    /// </summary>
    public InventoryItemSellInfo(string itemId, int count, bool inVault)
    {
        this.itemId = itemId;
        this.count = count;
        this.inVault = inVault;
    }
    [Db("iid")]
    public SafeString itemId { get; set; }

    [Db("count")]
    public int count { get; set; }

    [Db("vlt")]
    public bool inVault { get; set; }
}

[TypeConverter(typeof(JSONTableConverter<InventoryItemSellInfoList, InventoryItemSellInfo>))]
public class InventoryItemSellInfoList : DbTable<InventoryItemSellInfo>
{
    public InventoryItemSellInfoList()
    {
    }
}
