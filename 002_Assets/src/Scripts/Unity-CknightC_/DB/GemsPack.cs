/*
 * Describes a purchasable pack: store SKU, localization ids, icon, gem count and currency, each
 * tied to a Db key. Cost carries no Db attribute, unlike CostAnalitics, and is the value shown on
 * shop rows.
 */
using UnityEngine;
using System.ComponentModel;

using Saga.Database;

[TypeConverter(typeof(JSONTableConverter<GemsPackList, GemsPack>))]
public class GemsPackList : DbTable<GemsPack>
{

}

[TypeConverter(typeof(JSONClassConverter<GemsPack>))]
public class GemsPack : DbBase
{
    [Db("sku")]
    public string SKU { get; set; }

    [Db("tid")]
    public string TitleId { get; set; }

    [Db("did")]
    public string DescriptionId { get; set; }

    [Db("icon")]
    public string Icon { get; set; }

    [Db("gems")]
    public int GemsCount { get; set; }

    [Db("cost")]
    public float CostAnalitics { get; set; }

    public float Cost { get; set; }

    [Db("currency")]
    public string Currency { get; set; }
}
