/*
 * Shows the name, level, rarity, icon and description lines of the selected item, and turns the
 * sell and break buttons on or off. Both ShowItemInfo overloads record whether the item came from
 * a unit slot, then run one shared fill routine. Only items opened from a slot can be unequipped
 * through UnequipSellOrBreakItem. Several branches depend on whether the current chamber is the
 * inventory.
 */
using AE;
using Saga;
using Saga.Common;
using UnityEngine;
using TMPro;


public class InventoryItemInfoBox : MonoBehaviour
{
	public enum SceneActive
	{
		Inventory,
		Vault,
		Squad
	}

	public bool IsInventoryScene = true;

	[Header ("Controls")]
	public TextMeshPro lb_name;
	public TextMeshPro lb_lvl;
	public TextMeshPro[] lb_desc;
	public tk2dSprite rarity;
	public SpriteRenderer icon;
	public GameObject foreground;
	public GameObject bt_sell;
	public GameObject bt_break;
	public GameObject lb_no_item_selected;
	public Color c_attributes_normal;
	public Color c_attributes_increased;
	public Color c_attributes_decreased;
	bool isEquipedItem;
	InventoryUnitSlot unitSlot;
	InventoryItemInfo item;
	public InventoryUnitSlot UnitSlot {
		get {
			return unitSlot;
		}
	}

	void Awake ()
	{
		// Starts with no item shown: the details are hidden and the placeholder is visible.
		foreground.SetActive (false);
		if (lb_no_item_selected != null) {
			lb_no_item_selected.SetActive (true);
		}
	}

	void set_data_on_item_selected ()
	{
		// In the inventory chamber, this box replaces the unit info panel.
		if (Chamber.CurrentChamberID.Equals ("Inventory")) {
			SceneInventory.self.unitInfoBox.Hide ();
			gameObject.SetActive (true);
		}
		foreground.SetActive (true);
		if (bt_break != null) {
			bt_break.SetActive (false);
		}
		if (bt_sell != null) {
			bt_sell.SetActive (Chamber.CurrentChamberID.Equals ("Inventory"));
		}
		// Lines left over from a previous item are hidden before the new ones are filled.
		for (int i=0; i<lb_desc.Length; i++) {
			if (lb_desc [i].gameObject.activeSelf) {
				lb_desc [i].gameObject.SetActive (false);
			}
		}
		if (bt_break != null && Chamber.CurrentChamberID.Equals ("Inventory")) {
			// Break is offered only for equipment that has sub-items.
			bt_break.SetActive (item.itemType == RewardItemType.Equippment && item.items.Count != 0);
		}
		lb_name.text = AE.Utils.GetItemTitle (item.name);
		lb_lvl.text = string.Empty;
		AE.Utils.SetSplitSprite (icon, AE.Utils.GetSpriteIconByItemType (item));
		if (lb_no_item_selected != null) {
			lb_no_item_selected.SetActive (false);
		}
		AE.Utils.SetRarity (rarity, item.itemType, item.rarity);
		// GET DESC
		if (item.itemType == RewardItemType.Equippment) {
			lb_lvl.text = LocalLang.findTextWithStringId ("squad_lvl") + " " + item.Level;
			string[] desc = Utils.GetEquipmentDesc (item);
			for (int i=0; i<Mathf.Min (desc.Length, lb_desc.Length); i++) {
				lb_desc [i].gameObject.SetActive (true);
				lb_desc [i].text = desc [i];
				lb_desc [i].ForceMeshUpdate ();
				if (i > 0) {
					// Places each line below the previous one by that line's rendered height plus
					// 0.25. For example, a line at y=0 that is 1 unit tall puts the next line at
					// y=-1.25. ForceMeshUpdate runs first so the bounds reflect the new text.
					float height = Utils.GetGameObjectBounds (lb_desc [i - 1].transform, new Transform[0]).extents.y * 2f;
					lb_desc [i].transform.localPosition = lb_desc [i - 1].transform.localPosition - new Vector3 (0, height + .25f, 0);
				}
			}
			// For equipment, the use button becomes a break button, with its label changed to
			// match.
			InventoryButton bt = InventoryButton.GetButtonByAction (InventoryButton.Action.UseItem);
			if (bt != null) {
				bt.action = InventoryButton.Action.BreakItem;
				bt.transform.GetChild (0).GetComponent<AELocalizedTextView> ().Text = LocalLang.findTextWithStringId ("inv_bt_break");
			}
		} else if (item.itemType == RewardItemType.Item) {
			lb_desc [0].gameObject.SetActive (true);
			lb_desc [0].text = LocalLang.findTextWithStringId (item.description);
			if (IsInventoryScene) {
			}
		} else if ((item.itemType == RewardItemType.Permissions) ||
		           (item.itemType == RewardItemType.Currency) ||
		           (!IsInventoryScene)) {
			if (bt_break != null && Chamber.CurrentChamberID.Equals ("Inventory")) {
				bt_break.SetActive (false);
			}
			lb_desc [0].gameObject.SetActive (true);
			// Within this branch, premium currency shows its amount instead of a localized
			// description.
			lb_desc [0].text = item.itemType == RewardItemType.CurrencyPremium ? item.currency.count.ToString () : LocalLang.findTextWithStringId (item.description);
		}
		// BUTTONS
		if (bt_sell != null) {
			// Legendary equipment and legendary permissions cannot be sold.
			bool cantSell = ((item.itemType == RewardItemType.Equippment) || (item.itemType == RewardItemType.Permissions)) && (item.rarity == Rarity.Legendary);
			if (cantSell) {
				bt_sell.SetActive (false);
			}
		}
	}

	public void ShowItemInfo (InventoryItemInfo item)
	{
		this.item = item;
		unitSlot = null;
		isEquipedItem = false;
		set_data_on_item_selected ();
	}

	public void ShowItemInfo (InventoryItemInfo item, InventoryUnitSlot unitSlot)
	{
		this.item = item;
		this.unitSlot = unitSlot;
		isEquipedItem = true;
		set_data_on_item_selected ();
	}

	public void RefreshInventorySelectedItem ()
	{
		if (item != null) {
			// Goes through the single-argument overload, which clears the stored slot and the
			// equipped flag.
			ShowItemInfo (item);
		}
	}

	public void Clear ()
	{
		item = null;
		foreground.SetActive (false);
		if (lb_no_item_selected != null) {
			lb_no_item_selected.SetActive (true);
		}
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	public InventoryItemInfo GetCurrentItem ()
	{
		return item;
	}

	public void UnequipSellOrBreakItem ()
	{
		// Only an item opened from a unit slot has a slot to unequip it from.
		if (isEquipedItem) {
			SceneInventory.self.UnequipItem (unitSlot);
		}
	}

	struct AttrSet
	{
		public EquippmentSlot slot;
		public float str;
		public float dex;
		public float vit;
		public float intl;

		public AttrSet (EquippmentSlot slot, float str, float dex, float vit, float intl)
		{
			this.slot = slot;
			this.str = str;
			this.dex = dex;
			this.vit = vit;
			this.intl = intl;
		}

		/// <summary>
		/// Sums the relative change of each stat from this set to the other, as a percentage,
		/// dividing by 1 when a stat here is zero. For example, str going from 10 to 12 with the
		/// rest equal gives 0.2*100 = 20, and str going from 0 to 3 gives 300.
		/// </summary>
		public float CheckChangesAgainst (AttrSet set)
		{
			return
			(
				-(str - set.str) / ((str == 0) ? 1 : str) +
			-(dex - set.dex) / ((dex == 0) ? 1 : dex) +
			-(vit - set.vit) / ((vit == 0) ? 1 : vit) +
			-(intl - set.intl) / ((intl == 0) ? 1 : intl)) * 100.0f;
		}
	}
}
