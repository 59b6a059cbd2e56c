/*
 * A button that adds every live instance to a static list from Awake until OnDestroy. FindByAction
 * can therefore return the first registered button with a given action, or null when none has it.
 * Clicks forward the action to SceneMercenaries.self.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AE;

public class MercenariesButton : AE.Button {
	public Action action;

	private static List<MercenariesButton> bts = new List<MercenariesButton>();

	public static MercenariesButton FindByAction ( Action action ) {
		return bts.Find (delegate(MercenariesButton obj) {
			return obj.action == action;
		});
	}

	public enum Action {
		CancelHire,
		DoHire,
		DismissReceiveUnitPopup,
		ShowTier1,
		ShowTier2,
		ShowTier3,
		ShowTier4,
		ShowTier5,
		ShowTier6,
		ShowTier7,
		ShowTier8,
	}

	protected override void Awake () {
		base.Awake();
		bts.Add (this);
	}
	
	protected override void OnDestroy () {
		base.OnDestroy();
		bts.Remove (this);
	}

	protected override void OnClick () {
		base.OnClick();
		SceneMercenaries.self.ButtonClick( action );
	}
}
