/*
 * Tracks which battle slot a drag is hovering over. The hovered slot is shown as Selected for the
 * moment, and its earlier state and action are put back once the pointer moves to another slot or
 * the highlight is cleared.
 */
using UnityEngine;

public class BattleSlotDragInfo
{
    public BattleSlotBase highlightedSlot;
    public BattleSlotStates highlightedSlotState;
    public ActionDescriptor highlightedSlotAction;
    public bool didSlotChanged;
    public BattleSlotBase lastHighlightedSlot;
    public bool stateWasReSet;

    public BattleSlotDragInfo()
    { }

    public void setHighlitedSlot(BattleSlotBase slot)
    {
        // Passing the slot that is already highlighted changes nothing, so repeated calls keep the
        // saved state intact.
        didSlotChanged = highlightedSlot != slot;
        if (didSlotChanged)
        {
            if (highlightedSlot != null)
            {
                highlightedSlot.setState(highlightedSlotState, highlightedSlotAction);
            }
            // Only a clear (slot null) records the slot left behind, so lastHighlightedSlot keeps
            // the final hovered slot once the highlight is gone.
            if (slot == null && highlightedSlot != null)
            {
                lastHighlightedSlot = highlightedSlot;
            }
            highlightedSlot = slot;
            if (highlightedSlot != null)
            {
                // The state and action are saved before the switch to Selected; otherwise the
                // restore above would put back Selected instead of the real state.
                highlightedSlotState = highlightedSlot.State;
                highlightedSlotAction = highlightedSlot.Action;
                highlightedSlot.setState(BattleSlotStates.Selected);
            }
        }
    }

    public void clearHighlitedSlot()
    {
        this.setHighlitedSlot(null);
    }
}
