/*
 * Request payload with a single integer slot count, stored under key sc and converted by the JSON
 * class converter.
 */
using Saga.Database;
using Saga.Database.Entities;
using System.ComponentModel;

public class RequestVaultAddSlots
{
	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data()
		{
		}

		[Db("sc")]
		public int SlotsCount { get; set; }
	}
}
