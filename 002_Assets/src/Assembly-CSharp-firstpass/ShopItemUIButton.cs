/*
 * A button that forwards clicks to whichever row is assigned. A ShopItemUI receives the action,
 * while a ShopEssenceItemUI always receives a buy.
 */
using UnityEngine;
using System;

public class ShopItemUIButton : AE.Button {

	public enum Action {
		Buy,
		CountAdd,
		CountReduce,
	}
	public Action action;
	public ShopItemUI itemUI;
	public ShopEssenceItemUI itemEUI;

	protected override void Start () {
		base.Start ();
	}

	protected override void OnClick () {
		base.OnClick ();
		if ( itemUI != null ) 
			itemUI.ButtonClick (action);
		if ( itemEUI != null )
			itemEUI.OnBuy ();
	}
}
