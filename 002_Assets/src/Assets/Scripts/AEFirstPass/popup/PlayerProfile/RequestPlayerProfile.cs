/*
 * Holds the shape of a player-profile response. The nested Data class maps short server keys to
 * named properties through Db attributes. Its TypeConverter attribute ties it to
 * JSONClassConverter so it can be converted from JSON. The outer class itself carries no state.
 */
using Saga.Database;
using System.ComponentModel;

public class RequestPlayerProfile
{
	public RequestPlayerProfile ()
	{
	}
	
	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data ()
		{
		}
		
		[Db("pname")]
		public string playerName
		{ 
			get;
			set;
		}
		
		/// <summary>
		/// Rank arrives as a string here, unlike the integer ranks used by Ranking.
		/// </summary>
		[Db("rank")]
		public string rank
		{ 
			get;
			set;
		}
		
		[Db("mkill")]
		public int monstersKilled
		{ 
			get;
			set;
		}
		
		[Db("mdisc")]
		public int monstersDiscovered
		{ 
			get;
			set;
		}
		
		[Db("advcompl")]
		public int adventuresComplete
		{ 
			get;
			set;
		}
		
		[Db("advdisc")]
		public int adventuresDiscovered
		{ 
			get;
			set;
		}
		
		[Db("boskill")]
		public int bossesKilled
		{ 
			get;
			set;
		}
		
		[Db("dungdisc")]
		public int dungeonsDiscovered
		{ 
			get;
			set;
		}
		
		[Db("coinsgathrd")]
		public int coinsGathered
		{ 
			get;
			set;
		}
		
		[Db("maxcoinsposes")]
		public int maxCoinsPossesed
		{ 
			get;
			set;
		}
		
		[Db("icraft")]
		public int itemsCrafted
		{ 
			get;
			set;
		}
		
		[Db("uitemsfound")]
		public int uniqueItemsFound
		{ 
			get;
			set;
		}
		
	}
}
