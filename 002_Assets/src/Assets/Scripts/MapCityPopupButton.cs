/*
 * A city popup button that stores itself in the static slot matching its action in Awake, clears
 * that slot in OnDestroy, and forwards each click to MapCityPopup.ButtonClick.
 */
using UnityEngine;
using System;
using AE;

public class MapCityPopupButton : AE.Button		
{
	public enum Action
	{
		Cancel,
		Go,
		Previous,
		Next		
	}

	/// <summary>
	/// The static slots let other classes reach a button by role; if two buttons share an action,
	/// the last one to wake holds the slot.
	/// </summary>
	public static MapCityPopupButton bt_go;
	public static MapCityPopupButton bt_prev;
	public static MapCityPopupButton bt_next;
	public static MapCityPopupButton bt_cancel;

	public Action action = Action.Cancel;
	public tk2dBaseSprite glow;

	protected override void Awake()
	{
		base.Awake();
		
		if(action == Action.Go)
		{
			glow.gameObject.SetActive(false);
			bt_go = this;
		}

		if(action == Action.Previous)
		{
			bt_prev = this;
		}

		if(action == Action.Next)
		{
			bt_next = this;
		}

		if(action == Action.Cancel)
		{
			bt_cancel = this;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(action == Action.Go)
		{
			bt_go = null;
		}

		if(action == Action.Previous)
		{
			bt_prev = null;
		}
		
		if(action == Action.Next)
		{
			bt_next = null;
		}
		
		if(action == Action.Cancel)
		{
			bt_cancel = null;
		}
	}

	protected override void OnClick()
	{
		base.OnClick();
		
		// MapCityPopup.self must be set while the button can be clicked.
		MapCityPopup.self.ButtonClick(action);
	}
}
