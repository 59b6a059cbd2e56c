/*
 * Popup for choosing a consumable to give to a battle unit. Show stores the stats calculator, the
 * unit and the callback, keeps only consumable items and opens the popup. Its will-show event
 * builds the visible list of items with a positive count. Item rows edit selectedItems. Drink
 * lowers each selected item's count, tallies it in usedItems and hands it to the calculator and
 * the callback, then refreshes the UI and hides.
 */
using UnityEngine;

using AE;
using Saga.Database.Entities;
using System.Collections.Generic;
using Saga;
using Saga.Common;

public class SquadUsePotionPopUp : MonoBehaviour
{	
	public AEScrollViewHandler scrollView;

	public GameObject lb_nopotions;

	public static SquadUsePotionPopUp self;

	private BattleStatsCalculator bscalc;
	private IUnitUsePotion usePotion;

	public BattleSlotBase unit{ get; private set; }

	public AEPopup pop{ get; private set; }

	private InventoryItemInfoList itemsAll;

	public List<string> selectedItems = new List<string>();
	/// <summary>
	/// Keeps a running total of drunk items per item id. Nothing here clears it, so it accumulates
	/// across showings.
	/// </summary>
	public Dictionary<string, int> usedItems = new Dictionary<string, int>();

	private InventoryItemInfoList items = new InventoryItemInfoList();
	private SquadUsePotionPopupButton.Action category;


	void Awake()
	{
		self = this;

		pop = GetComponent<AEPopup> ();

		// Rebuilding on will-show keeps the list in step with counts lowered by earlier drinks.
		// Hiding drops the selection.
		pop.OnWillShow += () => ShowCategory (category);
		pop.OnWillHide += () => selectedItems.Clear ();

		scrollView.del_ItemsCount = () => items.Count;
		scrollView.del_SetItemAtRow = (GameObject item, int index) => item.GetComponent<SquadUsePotionPopupItemUI> ().SetItem (items [index]);
		scrollView.ReloadData ();
	}

	void Start()
	{

	}

	void OnDestroy()
	{
		self = null;
		scrollView.del_ItemsCount = null;
		scrollView.del_SetItemAtRow = null;
	}

	void ShowCategory( SquadUsePotionPopupButton.Action newCategory )
	{
		// The list takes every item in itemsAll whose count is above zero; newCategory is only
		// stored.
		items.Clear ();
		foreach (InventoryItemInfo item in itemsAll)
			if (item.itemCount > 0)
				items.Add (item);
		lb_nopotions.SetActive (this.items.Count == 0);

		scrollView.ReloadData ();
		scrollView.SetScrollToItem (0);

		selectedItems.Clear ();
		SquadUsePotionPopupButton.GetByAction (SquadUsePotionPopupButton.Action.Drink).Active = false;

		this.category = newCategory;
	}

	public void ButtonClick( SquadUsePotionPopupButton.Action action )
	{
		// A click matching the current category is ignored, so pressing the shown tab again does
		// not reload the list.
		if (category == action)
			return;

		switch (action) {
		case SquadUsePotionPopupButton.Action.Cancel:
			pop.Hide ();
			break;
		case SquadUsePotionPopupButton.Action.Drink:
			// Item ids are compared as strings because the selection stores them in that form.
			foreach (var item in itemsAll) {
				foreach (var iid in selectedItems) {
					if (item.itemID.ToString ().Equals (iid)) {

						item.itemCount--;
						if (usedItems.ContainsKey (iid))
							usedItems [iid]++;
						else
							usedItems.Add (iid, 1);
						bscalc.consumeItem (unit.Slot, item);
						usePotion.UsePotion (item.skillInfo.mainAction.trail);

					}
				}

			}
			AESoundManager.Instance.PlaySFX("potion_drink", false, 0.2f);
			usePotion.RefreshUI();
			pop.Hide ();
			break;

		case SquadUsePotionPopupButton.Action.ShowNormalItems:	ShowCategory (action);	break;
		case SquadUsePotionPopupButton.Action.ShowStrongItems:	ShowCategory (action);	break;
		case SquadUsePotionPopupButton.Action.ShowMasterItems:	ShowCategory (action);	break;
		}
	}

	public void Show (InventoryItemInfoList consumables, BattleStatsCalculator bscalc, BattleSlotBase unit, IUnitUsePotion usePotion)
	{
		this.bscalc = bscalc;
		this.unit = unit;
		this.usePotion = usePotion;

		// Drink stays disabled until an item row is selected.
		SquadUsePotionPopupButton.GetByAction (SquadUsePotionPopupButton.Action.Drink).Active = false;

		this.itemsAll = new InventoryItemInfoList ();

		for (int i = 0; i < consumables.Count; i++) {
			if (consumables [i].itemType == RewardItemType.Consumable)
				this.itemsAll.Add (consumables [i]);
		}

		pop.Show ();
	}
}
