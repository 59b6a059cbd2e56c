using UnityEngine;

/// The "item received" popup (AEPopup "receive_item"): shows one item the player just got, such as the key
/// of a cleared quest floor or a crafted item. The item is drawn by the LootPopupItemUI inside the popup;
/// callers listen to the popup's OnDidHide to go on.
public static class AEItemReceivedPopup
{
	public static readonly string popupID = "receive_item";

	public static void ShowItem(InventoryItemInfo item)
	{
		AEPopup pop = AEPopup.GetPopUpByID(popupID);

		LootPopupItemUI itemUI = pop.GetComponentInChildren<LootPopupItemUI>(true);
		itemUI.SetItem(item, 0);

		pop.Show();
	}
}
