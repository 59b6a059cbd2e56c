using System.ComponentModel;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;

/// <summary>
/// An item as the screens get it from the server: the reference (item id, count, level) and what is shown of the
/// item, its prices, and what it is (currency, equipment, potion skill, blacksmith schema with its ingredients).
/// </summary>
[TypeConverter(typeof(JSONClassConverter<InventoryItemInfo>))]
public class InventoryItemInfo : ItemRef
{
    public InventoryItemInfo() : base()
    {
        items = new InventoryItemInfoList();
    }

    [Db("name")]
    public string name { get; set; }

    [Db("desc")]
    public string description { get; set; }

    [Db("icon")]
    public string icon { get; set; }

    [Db("type")]
    public RewardItemType itemType { get; set; }

    [Db("rarity")]
    public Rarity rarity { get; set; }

    // If =0 then it cant be bought with Coins
    [Db("coins")]
    public int costCoins { get; set; }

    // If =0 then it cant be bought with Gems
    [Db("gems")]
    public int costGems { get; set; }

    // Gems a blacksmith takes to craft it
    [Db("craft")]
    public int costCraft { get; set; }

    // How many of it a schema needs
    [Db("ccount")]
    public int ccount { get; set; }

    // A schema the blacksmith has learned
    [Db("learned")]
    public bool isLearned { get; set; }

    // What crafting it takes
    [Db("items")]
    public InventoryItemInfoList items { get; set; }

    [Db("currency")]
    public Item.CurrencyItemInfo currency { get; set; }

    [Db("misc")]
    public Item.MiscItemInfo misc { get; set; }

    [Db("equippment")]
    public EquippmentInfo equippmentInfo { get; set; }

    [Db("skill")]
    public SkillInfo skillInfo { get; set; }
}

/// <summary>
/// A list of items as the server sends them (the bag, a loot, a schema's ingredients).
/// </summary>
[TypeConverter(typeof(JSONTableConverter<InventoryItemInfoList, InventoryItemInfo>))]
public class InventoryItemInfoList : DbTable<InventoryItemInfo>
{
    public InventoryItemInfoList() { }

    /// <summary>
    /// Puts the entries of one item (same item, level and generated equipment) together in the first of them.
    /// </summary>
    public void ReStack()
    {
        for (int i = 0; i < Count; i++)
        {
            for (int j = Count - 1; j > i; j--)
            {
                InventoryItemInfo first = this[i], other = this[j];
                if (first.itemID == other.itemID && first.Level == other.Level && first.GeneratedEquippment == other.GeneratedEquippment)
                {
                    first.itemCount += other.itemCount;
                    if (first.currency != null && other.currency != null)
                        first.currency.count += other.currency.count;
                    RemoveAt(j);
                }
            }
        }
    }

    /// <summary>
    /// The items as references (what the server is told of items gained or used).
    /// </summary>
    public ItemRefList ToItemRefList()
    {
        ItemRefList list = new ItemRefList();
        foreach (InventoryItemInfo item in this)
        {
            ItemRef itemRef = new ItemRef(item.itemID, item.itemCount);
            itemRef.Level = item.Level;
            itemRef.GeneratedEquippment = item.GeneratedEquippment;
            list.Add(itemRef);
        }
        return list;
    }
}
