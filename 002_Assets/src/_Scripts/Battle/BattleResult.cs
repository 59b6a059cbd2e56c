/// <summary>
/// Pairs a battle's info with how the battle ended, for the map scene.
/// </summary>
public class BattleResult
{
	public BattleInfo battleInfo;

	public BattleCompletionState battleCompletionState;
}
