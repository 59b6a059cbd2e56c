/*
 * Describes the purchase-validation reply: a validity flag, a unit that is null until filled, and
 * a gem count, each mapped to a Db key.
 */
using UnityEngine;
using System.ComponentModel;

using Saga.Database;

public class RequestValidatePurchase
{
	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data() 
		{
			unit = null;
		}
		
		[Db("valid")]
		public bool Valid
		{
			get;
			set;
		}

		[Db("unit")]
		public UnitInfo unit
		{
			get;
			set;
		}

		[Db("gems")]
		public int additionalGems
		{
			get;
			set;
		}
	}
}
