/*
 * On click, runs base button handling, then hides the battle unit info panel for DismissUnitInfo.
 */
using UnityEngine;

public class BattleButton : AE.Button {

	public enum Action {
		DismissUnitInfo
	}
	public Action action;

	protected override void OnClick() {
		base.OnClick();
		
		switch(action) {
			case Action.DismissUnitInfo: BattleUnitInfoHelper.self.Hide(); break;
		}
	}
}
