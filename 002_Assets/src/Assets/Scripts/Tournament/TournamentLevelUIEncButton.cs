/*
 * Encounter button in a level row; a click passes its Enc1–Enc4 action to the owning
 * TournamentLevelUI.
 */
using UnityEngine;

public class TournamentLevelUIEncButton : AE.Button
{
	public enum Action {
		Enc1,
		Enc2,
		Enc3,
		Enc4,
	}

	public Action action;
	public TournamentLevelUI item;

	public tk2dSprite icon_complete;
	
	protected override void OnClick()
	{
		base.OnClick();

		item.ButtonClick(action);
	}
}
