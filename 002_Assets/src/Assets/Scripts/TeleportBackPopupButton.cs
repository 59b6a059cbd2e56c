/*
 * Forwards its inspector-set action to TeleportBackPopup.self after base click handling.
 */
using UnityEngine;

public class TeleportBackPopupButton : AE.Button {

	public Action action;

	public enum Action{
		Teleport,
		Cancel
	}

	protected override void OnClick ()
	{
		base.OnClick ();

		TeleportBackPopup.self.ButtonClick (action);
	}
}
