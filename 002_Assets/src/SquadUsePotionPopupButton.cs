/*
 * Button for the potion popup that forwards its Action to the popup singleton. Every live instance
 * sits in a static registry, added on Awake and removed on destroy, so GetByAction can find
 * buttons such as Drink. GetByAction returns the first match, or null when there is none.
 */
using UnityEngine;

using AE;
using System.Collections.Generic;

public class SquadUsePotionPopupButton : AE.Button {

	public Action action;
	public tk2dBaseSprite glow;

	private static List<SquadUsePotionPopupButton> bts = new List<SquadUsePotionPopupButton>();

	public static SquadUsePotionPopupButton GetByAction( Action action )
	{
		foreach( SquadUsePotionPopupButton bt in bts )
			if( bt.action == action )
				return bt;
		return null;
	}

	protected override void Awake ()
	{
		base.Awake ();
		bts.Add (this);

		if( action == Action.Drink)
			glow.gameObject.SetActive (false);
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		bts.Remove (this);
	}

	protected override void OnClick ()
	{
		base.OnClick ();

		SquadUsePotionPopUp.self.ButtonClick( action );
	}

	public enum Action
	{
		ShowNormalItems,
		ShowStrongItems,
		ShowMasterItems,
		Cancel,
		Drink,
		None
	}
}
