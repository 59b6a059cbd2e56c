/*
 * Button that sends its configured action to LootPopup.self.ButtonClick after the base click
 * handling; DismissPopup is its only action.
 */
using AE;
using UnityEngine;

public class LootPopupButton : Button 
{
	public LootPopupButton.Action action;
	public enum Action
	{
		DismissPopup,
	}
	
	protected override void OnClick ()
	{
		base.OnClick ();
		LootPopup.self.ButtonClick(action);
	}
}
