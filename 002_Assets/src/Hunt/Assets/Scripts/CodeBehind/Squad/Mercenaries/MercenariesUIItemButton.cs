/*
 * Row button that finds its nearest MercenariesUIItem ancestor once, in Awake, and hands each
 * click's action to it, so it must sit under one.
 */
using UnityEngine;
using AE;

public class MercenariesUIItemButton : Button 
{
	public enum Action 
	{
		Hire, HireMaxLvl, UnitInfo
	}

	public Action action;
	MercenariesUIItem itemUI;
	
	protected override void Awake()
	{
		base.Awake();
		
		Transform t = trans;
		while((t = t.parent) != null && itemUI == null) {
			itemUI = t.GetComponent<MercenariesUIItem>();
		}
	}

	protected override void OnClick() 
	{
		base.OnClick();
		itemUI.ButtonClick(action);
	}
}
