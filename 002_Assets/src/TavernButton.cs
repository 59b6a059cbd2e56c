/*
 * Button that passes its configured Action to the tavern scene's ButtonClick.
 */
using UnityEngine;

using AE;

public class TavernButton : AE.Button {

	public Action action;

	protected override void OnClick ()
	{
		base.OnClick ();

		SceneTavern.self.ButtonClick(action);
	}

	public enum Action
	{
		UnitInfo,
		FilterNext,
		ReplaceCancel,
		ReplaceDo
	}
}
