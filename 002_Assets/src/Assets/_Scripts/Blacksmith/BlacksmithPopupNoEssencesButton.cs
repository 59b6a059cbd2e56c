/*
 * Passes its Dismiss or GoShop action to the missing-essences popup when clicked.
 */
using UnityEngine;

public class BlacksmithPopupNoEssencesButton : AE.Button
{
	public enum Action { 
		Dismiss,
		GoShop
	}
	public Action action;

	protected override void OnClick() {
		base.OnClick();		
		BlacksmithPopupNoEssences.self.ButtonClick(action);
	}
}
