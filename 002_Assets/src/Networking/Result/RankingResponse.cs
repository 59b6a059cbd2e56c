using System.ComponentModel;
using Saga.Database;

/// <summary>
/// This represents a page of the ranking given to you from the backend
/// </summary>
[TypeConverter(typeof(JSONClassConverter<RankingResponse>))]
public class RankingResponse : DbBase {
	[Db("hasMoreRecords")]	public bool hasMoreRecords { get; set; }		//if there are more pages after this one
	[Db("playerIndex")]		public int playerIndex { get; set; }			//where the player is in the ranking
	[Db("current")]			public RankedPlayer current { get; set; }		//the player
	[Db("list")]			public RankedPlayerList list { get; set; }		//the players of this page

	public RankingResponse() : base() {
		this.list = new RankedPlayerList();
	}
}
