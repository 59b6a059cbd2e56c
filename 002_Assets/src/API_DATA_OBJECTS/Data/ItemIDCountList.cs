/*
 * Serializable rows pairing an item id with a count and a vault flag, plus a table type that holds
 * them. Each property maps to a short database key (id, cnt, vlt), and both types use the JSON
 * converters named in their attributes.
 */
using Saga.Database;
using System.ComponentModel;

[TypeConverter(typeof(JSONTableConverter<ItemIDCountList, ItemIDCount>))]
public class ItemIDCountList : DbTable<ItemIDCount>
{
    public ItemIDCountList() { }
}

[TypeConverter(typeof(JSONClassConverter<ItemIDCount>))]
public class ItemIDCount : DbBase
{
    public ItemIDCount() : base() { }

    public ItemIDCount(string id, int count) : base()
    {
        this.id = id; 
        this.count= count;
    }

    public ItemIDCount(string id, int count, bool isVault) : base()
    {
        this.id = id;
        this.count = count;
        this.isVault = isVault;
    }

    [Db("id")]
    public string id { get; set; }

    [Db("cnt")]
    public int count { get; set; }

    [Db("vlt")]
    public bool isVault { get; set; }
}
