/*
 * Button that hands its configured Action to the SquadSlotUI it belongs to;
 * SquadSlotUI.ButtonClick reacts only to GoUnitInfo.
 */
using UnityEngine;

using AE;
using Saga.Database.Entities;

public class SquadSlotUIButton : AE.Button {

	public Action action;
	public SquadSlotUI slotUI;

	public tk2dBaseSprite glow;

	protected override void Awake ()
	{
		base.Awake ();
		if( glow!=null )
			glow.gameObject.SetActive (false);
	}


	protected override void OnClick ()
	{
		base.OnClick ();

		slotUI.ButtonClick(action);
	}

	public enum Action
	{
		GoUnitInfo,
		UseItem
	}
}
