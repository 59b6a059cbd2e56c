/*
 * Data shape for the inventory-full check, mapping the JSON keys "ic" and "is" to the item count
 * and inventory size.
 */
using Saga.Database;
using Saga.Database.Entities;

using System.ComponentModel;

using UnityEngine;

public class RequestCheckInventoryFull
{
    [TypeConverter(typeof(JSONClassConverter<Data>))]
    public class Data : DbBase
    {
        [Db("ic")]
        public int itemsCount { get; set; }

        [Db("is")]
        public int invSize { get; set; }
    }
}
