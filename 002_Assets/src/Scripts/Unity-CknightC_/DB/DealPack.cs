/*
 * Stores a time-limited deal as a GemsPack plus ownership, day counters, gems per day, interval
 * length and the seconds left until the next payout. lastDatePick has no Db key and starts at
 * construction time.
 */
using System;
using System.ComponentModel;
using Saga.Database;


[TypeConverter(typeof(JSONTableConverter<DealPackList, DealPack>))]
public class DealPackList : DbTable<DealPack>
{

}


[TypeConverter(typeof(JSONClassConverter<DealPack>))]
public class DealPack : GemsPack
{
	public DateTime lastDatePick;

	public DealPack()
	{
		lastDatePick = System.DateTime.Now;
	}

	[Db("own")]
	public bool own
	{
		get;
		set;
	}
	
	[Db("d1")]
	public int daysPast
	{
		get;
		set;
	}

	[Db("d2")]
	public int daysTotal
	{
		get;
		set;
	}

	[Db("gpd")]
	public int gemsPerDay
	{
		get;
		set;
	}

	[Db("to")]
	public int timeOnce
	{
		get;
		set;
	}

	[Db("tn")]
	public float timeNext
	{
		get;
		set;
	}
}
