using Saga.Database;
using App42.Common.Game.Jigs.Data;
using Saga.Database.Entities;
using Saga.TypeConverters;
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
