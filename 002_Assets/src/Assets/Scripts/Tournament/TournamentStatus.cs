// The states of a tournament for the player, as the server sends them (TournamentResponse.status).
public static class TournamentStatus
{
	public const string Available = "available";
	public const string Joined = "joined";
	public const string Closed = "closed";
}
