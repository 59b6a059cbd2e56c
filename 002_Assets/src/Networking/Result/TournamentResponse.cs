using System.ComponentModel;
using Saga.Database;

/// <summary>
/// This represents the tournament given to you from the backend, and the player's place in it
/// </summary>
[TypeConverter(typeof(JSONClassConverter<TournamentResponse>))]
public class TournamentResponse : DbBase {
	[Db("status")]		public int status { get; set; }					//one of TournamentStatus
	[Db("player")]		public TournamentPlayer player { get; set; }		//the player in the tournament

	/// Puts the player, as this response knows it, in the list of players (in place of its older copy) and
	/// orders the list by place: each player's index is its rank.
	public void AddCurrentPlayerToListAndSortByIndex(TournamentPlayerList players) {
		players.RemoveAll(obj => obj.pid == player.pid);
		players.Add(player);
		for (int i = 0; i < players.Count; i++) {
			players[i].index = players[i].Rank;
		}
		players.Sort((x, y) => x.index.CompareTo(y.index));
	}
}
