/*
 * Collection icon button for the dungeon popup. Live instances are kept in a static list so
 * ToogleActiveAll can enable or disable them all at once. A negative index closes the collection
 * info, and any other index opens it.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;
using Saga.Common;

public class MapQuestInfoPopUpCollectionButton : AE.Button
{
	private static List<MapQuestInfoPopUpCollectionButton> bts = new List<MapQuestInfoPopUpCollectionButton>();
	public static void ToogleActiveAll(bool active) {
		foreach(MapQuestInfoPopUpCollectionButton bt in bts)
			bt.Active = active;
	}

	public UniversalSprite icon;
	public tk2dSprite rarity;
	
	private RewardInfo ri;

	public int index = -1;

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
		
		if (index < 0)
			MapDungeonInfoPopUp.self.HideCollectionInfo(true);
		else
			MapDungeonInfoPopUp.self.ShowCollectionInfo(index);
	}

	public void SetItem(int index, RewardInfo ri) {
		this.index = index;
		this.ri = ri;
		
		// Always resolved as Gold type; when no rgb sprite results, the fixed "a107" sprite is
		// used.
		SpriteSplit split = Utils.GetSpriteIconByItemType(ri.icon, RewardItemType.Gold);
		if (split.rgb == null)
			icon.SetSprite("a107");
		else
			icon.SetSprite(split);

		Utils.SetRarity(rarity, RewardItemType.Gold, ri.rarity);
	}
}
