/*
 * A button on a squad slot that passes click, double-click and long-click events to its
 * AdventureSquadUnit, together with its action.
 */
using UnityEngine;

public class AdventureSquadUnitButton : AE.Button {

	public AdventureSquadUnit sunit;
	public Action action;

	public enum Action
	{
		ShowPotionsOrUnitInfo,
	}

	protected override void OnClick()
	{
		base.OnClick ();
		sunit.ButtonClick (action);
	}

	protected override void OnDoubleClick()
	{
		base.OnDoubleClick();
		sunit.ButtonDoubleClick(action);
	}

	protected override void OnLongClick()
	{
		base.OnLongClick();
		sunit.ButtonLongClick(action);
	}

}
