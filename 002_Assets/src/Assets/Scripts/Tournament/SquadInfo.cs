// Another player's squad and the items it wears, as shown in the ranking and tournament player views.
public delegate void voidSquadInfo(SquadInfo info);

public class SquadInfo
{
	public RequestPlayerInventory.PlayerInventoryResult Inventory;
	public RequestPlayerParty.PlayerPartyResult Squad;

	public SquadInfo(RequestPlayerInventory.PlayerInventoryResult inventory, RequestPlayerParty.PlayerPartyResult squad)
	{
		Inventory = inventory;
		Squad = squad;
	}
}
