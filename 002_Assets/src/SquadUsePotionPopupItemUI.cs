/*
 * One row in the potion popup. SetItem shows the name, description, count and icon, and enables
 * the row only when the item suits whether the unit is alive. Clicking edits the popup's shared
 * selection and reloads every row so the selection markers update. The Drink button is enabled
 * only while something is selected.
 */
using UnityEngine;

using AE;
using System.Collections.Generic;
using Saga.Database.Entities;
using TMPro;

public class SquadUsePotionPopupItemUI : AE.Button {

	public InventoryItemInfo item{ get; private set; }

	public TextMeshPro lb_title;
	public TextMeshPro lb_desc;
	public TextMeshPro lb_count;

	public SpriteRenderer icon;

	public GameObject selectedEffect;

	public tk2dBaseSprite glow;

	public static List<SquadUsePotionPopupItemUI> items = new List<SquadUsePotionPopupItemUI>();

	protected override void Awake ()
	{
		base.Awake ();
		items.Add (this);
		selectedEffect.SetActive (false);
		glow.gameObject.SetActive (false);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		items.Remove (this);
	}

	protected override void OnClick ()
	{
		base.OnClick ();

		// Clicking a selected row deselects it, and clicking any other row replaces the selection,
		// which keeps the selection to at most one item.
		if (SquadUsePotionPopUp.self.selectedItems.Contains (this.item.itemID.ToString ()))
			SquadUsePotionPopUp.self.selectedItems.Remove (this.item.itemID.ToString());
		else {
			SquadUsePotionPopUp.self.selectedItems.Clear ();
			SquadUsePotionPopUp.self.selectedItems.Add (this.item.itemID.ToString());
		}
		SquadUsePotionPopUp.self.scrollView.ReloadData ();

		SquadUsePotionPopupButton.GetByAction (SquadUsePotionPopupButton.Action.Drink).Active = SquadUsePotionPopUp.self.selectedItems.Count != 0;
	}

	public void SetItem( InventoryItemInfo item )
	{
		this.item = item;

		var itemName = LocalLang.findTextWithStringId (item.name);
		// Names longer than 23 characters are cut to their first 23.
		lb_title.text = itemName.Length > 23 ? itemName.Substring (0, 23) : itemName;
		lb_desc.text = LocalLang.findTextWithStringId (item.description);

		// The count label is hidden only for a count of exactly one.
		if ( item.itemCount == 1)
			lb_count.gameObject.SetActive(false);
		else
		{
			lb_count.gameObject.SetActive (true);
			lb_count.text = item.itemCount.ToString ();	
		}

		// Revive potions are enabled only for a dead unit, and every other item only for a living
		// one. For example, a revive potion offered to a living unit shows grey and inactive.
		bool shouldActive = (item.skillInfo.mainAction.Effect != Saga.Common.SkillEffects.RevivePotion && SquadUsePotionPopUp.self.unit.Alive)
			|| (item.skillInfo.mainAction.Effect == Saga.Common.SkillEffects.RevivePotion && !SquadUsePotionPopUp.self.unit.Alive);
		this.Active = shouldActive;

		Utils.SetSplitSprite (icon, Utils.GetSpriteIconByItemType (item.icon, item.itemType));
		icon.color = Active ? Color.white : Color.grey;

		selectedEffect.SetActive (SquadUsePotionPopUp.self.selectedItems.Contains (this.item.itemID.ToString ()));
	}
}
