/*
 * After the base click handling, passes this button's configured action to the use popup's static
 * instance.
 */
using UnityEngine;
using AE;

public class InventoryUsePopUpButton : AE.Button {
	public InventoryUsePopUp.Action action;

	protected override void OnClick () {
		base.OnClick ();
		InventoryUsePopUp.self.ButtonClick( action );
	}
}
