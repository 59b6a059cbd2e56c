// The state a battle slot shows: selected, chosen as a target of a selected skill (WithAction), dead, or waiting for a move to end.
public enum BattleSlotStates
{
    Default,
    Selected,
    SelectedWithAction,
    Dead,
    DeadWithAction,
    Inactive
}
