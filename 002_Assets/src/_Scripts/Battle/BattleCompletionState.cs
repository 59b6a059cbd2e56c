// How a battle ended, for the scene that comes after it.
public enum BattleCompletionState
{
    Won,
    Lost,
    Left
}
