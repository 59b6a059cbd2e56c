/*
 * Button that passes its configured action to the current SceneSquad after the base click
 * handling.
 */
using UnityEngine;
using AE;

public class SquadButton : Button 
{
	public enum Action 
	{
		LeaveScene, EffectShow, EffectHide, GoPlayerInfo
	}

	public Action action;

	protected override void OnClick() 
	{
		base.OnClick();
		SceneSquad.self.ButtonClick(action);
	}
}
