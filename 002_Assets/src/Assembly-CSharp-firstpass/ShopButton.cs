/*
 * A button that adds each live instance to a static list. FindByAction scans that list and returns
 * the first button with a matching action, or null. Clicks forward the action to
 * SceneShop.self.ButtonClick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AE;

public class ShopButton : AE.Button {
	public Action action;

	private static List<ShopButton> bts = new List<ShopButton>();

	public static ShopButton FindByAction ( Action action ) {
		foreach ( ShopButton bt in bts ) {
			if ( bt.action == action ) return bt;
		}
		return null;
	}

	public enum Action {
		ShowGears,
		ShowItems,
		BuyItem,
		CancelBuy,
		ShowCategory1,
		ShowCategory2,
		ShowCategory3,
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
		SceneShop.self.ButtonClick( action );
	}
}
