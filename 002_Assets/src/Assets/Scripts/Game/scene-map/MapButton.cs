/*
 * Map-scene button that hands its Action to SceneMap when clicked; every live button is kept in a
 * static list so other code can find one by its action.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;

// The buttons of the map scene (city, squad, quest info, dungeon, teleport, ...): a click hands its action to SceneMap.
public class MapButton : AE.Button
{
	public enum Action
	{
		City,
		Inventory,
		Squad,
		Waypoint,
		CloseQuestInfo,
		GoQuest,
		DungeonClose,
		DungeonGo,
		TeleportBreakCancel,
		TeleportBreakOk,
		LastCampainDismiss,
		GoLottery,
		MealRotorSpeed,
		QuestsToChapters,
		MapQuestPotions,
		MapQuestTemple,
		MapGoblinChestPopDismiss,
		MapQuestDoubleRewardVideoNo,
		MapQuestDoubleRewardVideoYes,
		MapQuestDoubleRewardVideoTimer,
	}

	public Action action;

	/// <summary>
	/// Holds each button from Awake to OnDestroy; FindByAction returns the first match, or null
	/// when no live button has that action.
	/// </summary>
	private static List<MapButton> bts = new List<MapButton>();

	public static MapButton FindByAction(Action action)
	{
		return bts.Find((MapButton obj) =>
		{
			return obj.action == action;
		});
	}

	protected override void Awake()
	{
		base.Awake();
		bts.Add(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		bts.Remove(this);
	}

	protected override void OnClick()
	{
		base.OnClick();
		SceneMap.self.OnButtonClick(action);
	}
}
