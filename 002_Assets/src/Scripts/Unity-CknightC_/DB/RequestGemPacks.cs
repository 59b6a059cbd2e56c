/*
 * Holds the shop data reply: gem, key and deal pack tables, plus the "inapr1" reward flag and the
 * highestMercTier value. The constructor creates empty tables so the three lists are non-null
 * before any data fills them.
 */
using UnityEngine;
using System.ComponentModel;

using Saga.Database;

public class RequestGemPacks
{
    [TypeConverter(typeof(JSONClassConverter<Data>))]
    public class Data : DbBase
    {
        public Data()
		{
			GemPacks = new GemsPackList();
			KeyPacks = new GemsPackList();
			DealPacks = new DealPackList();
        }

		[Db("packs")]
		public GemsPackList GemPacks
		{
			get;
			set;
		}

		[Db("kpacks")]
		public GemsPackList KeyPacks
		{
			get;
			set;
		}

		[Db("dpacks")]
		public DealPackList DealPacks
		{
			get;
			set;
		}

        [Db("inapr1")]
        public bool receivedFirstInappReward
        {
            get;
            set;
        }

		[Db("hmt")]
		public Saga.Common.Tier highestMercTier
		{
			get;
			set;
		}
    }
}
