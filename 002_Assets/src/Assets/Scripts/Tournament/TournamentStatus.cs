/// The state of the tournament for the player (TournamentResponse.status)
public static class TournamentStatus {
	public const int Available = 1;	//the player may join
	public const int Joined = 2;	//the player plays in it
	public const int Closed = 3;	//it is over
}
