/*
 * A blacksmith scene button that forwards its Action to SceneBlacksmith on click. Every instance
 * is registered in a static list from Awake to OnDestroy, so FindByAction can locate a live
 * button; its optional glow starts hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Common;
using Saga.Database.Entities;

public class BlacksmithButton : AE.Button {

	public enum Action {
		Leave,
		LevelUpBlackSmith,
		
		Craft,
		CancelCraft,

		UpgradeBlacksmith,
		CancelUpgradeBlacksmith,

		RemoveSchematic,
		CancelRemoveSchematic,
		GoUnlearnedSchematics,

		CancelAddSlots,
		DoAddSlots,

		LearnSchematic,
		DoLearn,
		CancelLearn,

		DoRemoveSchematic,
		GoCraftSchematics,

		AddSlots,
		DismissBSLowLevel,
		DismissBSMaxLevel
	}
	public Action action;

	public tk2dBaseSprite glow;

	static List<BlacksmithButton> bts = new List<BlacksmithButton>();
	/// <summary>
	/// Returns the first registered button with the action, or null when none is live.
	/// </summary>
	public static BlacksmithButton FindByAction(Action action) {
		foreach(var b in bts) {
			if(b.action == action)
				return b;
		}
		return null;
	}

	protected override void Awake() {
		base.Awake();
		bts.Add(this);
		if(glow != null)
			glow.gameObject.SetActive(false);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		bts.Remove(this);
	}

	protected override void OnClick() {
		base.OnClick();

		SceneBlacksmith.self.ButtonClick(action);
	}
}
