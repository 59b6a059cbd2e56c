/*
 * Data shape holding the experience earned on a floor, read from the "earned_exp" key.
 */
using Saga.Database;
using Saga.Database.Entities;

using System.ComponentModel;

using UnityEngine;

public class RequestGetFloorExp
{
    [TypeConverter(typeof(JSONClassConverter<Data>))]
    public class Data : DbBase
    {
        [Db("earned_exp")]
        public int exp { get; set; }
    }
}
