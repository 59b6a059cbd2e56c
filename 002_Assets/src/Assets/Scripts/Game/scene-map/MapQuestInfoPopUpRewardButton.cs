/*
 * Reward icon button used by both the quest popup and the dungeon popup. All live instances are
 * tracked so the popups can block clicks during fades. A click shows the detail for its index, or
 * hides the detail when the index is negative.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using Saga.Database.Entities;
using Saga.Common;
using AE;

public class MapQuestInfoPopUpRewardButton : AE.Button
{
	private static List<MapQuestInfoPopUpRewardButton> bts = new List<MapQuestInfoPopUpRewardButton>();
	public static void ToogleActiveAll(bool active) {
		foreach(MapQuestInfoPopUpRewardButton bt in bts)
			bt.Active = active;
	}

	public UniversalSprite icon;
	public tk2dSprite rarity;
	public TextMeshPro lb_count;
	
	private InventoryItemInfo ri;

	public int index = -1;

	/// <summary>
	/// True routes clicks to MapQuestInfoPopUp, false to MapDungeonInfoPopUp.
	/// </summary>
	public bool advOrDungRoot = true;

	protected override void Awake() {
		base.Awake();
		bts.Add(this);
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		bts.Remove(this);
	}
	
	protected override void OnClick() {
		base.OnClick();
		
		if (index < 0) {
			if (advOrDungRoot)
				MapQuestInfoPopUp.self.HideRewardInfo(true);
			else
				MapDungeonInfoPopUp.self.HideRewardInfo(true);
		} else {
			if (advOrDungRoot)
				MapQuestInfoPopUp.self.ShowRewardInfo(index);
			else
				MapDungeonInfoPopUp.self.ShowRewardInfo(index);
		}
	}

	public void SetItem(int index, InventoryItemInfo ri) {
		this.index = index;
		this.ri = ri;
		
		icon.SetSprite(Utils.GetSpriteIconByItemType(ri));
		lb_count.text = ri.itemCount < 2 ? string.Empty : ri.itemCount.ToString();
		Utils.SetRarity(rarity, ri.itemType, ri.rarity);
	}
}
