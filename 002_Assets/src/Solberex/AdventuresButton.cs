/*
 * Button for the adventure scene that sends its Action to SceneAdventures.ButtonClick when
 * clicked. Every instance registers in a static list, so FindByAction can look a button up by its
 * action. Fight buttons also take a glow sprite from their second child and hide it.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;
using TMPro;

public class AdventuresButton : AE.Button 
{
	private static List<AdventuresButton> bts = new List<AdventuresButton>();

	public Action action;

	public tk2dBaseSprite glow {get; private set;}

	public static AdventuresButton FindByAction(AdventuresButton.Action action)
	{
		// Returns the first registered button with that action, or null if none is registered.
		foreach(AdventuresButton bt in bts)
			if(bt.action == action)
				return bt;
		return null;
	}
	/// <summary>
	/// Only Fight has an explicit value. Each later member is numbered by its position, so
	/// inserting a member changes the values of those after it.
	/// </summary>
	public enum Action
	{
		Fight = 0,
		DismissTreasure,
		DismissDefeat_Leave,
		Explore,
		DismissExplore,
		DismissLeave,
		DismissLeave_Leave,
		DismissTrap,
		DismissCompleteQuest,
		ToogleShowExplore,
		DismissAmbush,
		DismissDescend,
		Descend,
		DismissAlarmStart,
		DismissAlarmEnd,
		DismissTeleport,
		DoTeleport,
		OpenTeleportPopup,
		DismissInventoryFull,
		DismissReveicedUnitPopup,
		ShowTrapDetails,
		ShowTrapMain,
		FloorClearedDismiss,
		QuestCompleteNotClear_Stay,
		QuestCompleteNotClear_Leave,
		TrapImmuneDismiss,
	}

	protected override void Awake()
	{
		base.Awake();
		bts.Add(this);


		if(action == Action.Fight)
		{
			// glow is assigned only for Fight buttons and stays null on every other button.
			glow = trans.GetChild(1).GetComponent<tk2dBaseSprite>();
			glow.gameObject.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		bts.Remove(this);
	}

	protected override void OnClick ()
	{
		base.OnClick ();
		SceneAdventures.self.ButtonClick(action);
	}
}
