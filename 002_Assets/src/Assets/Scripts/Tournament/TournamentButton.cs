/*
 * Tournament screen button that forwards its action to SceneTournament.self.ButtonClick; live
 * instances sit in a public static list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentButton : AE.Button
{
	public enum Action
	{
		Join,
		Players,
		PlayersPopupDismiss,
	}
	
	public Action action;
	
	public static List<TournamentButton> bts = new List<TournamentButton>();

	protected override void Awake()
	{
		base.Awake();
		bts.Add(this);
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		bts.Remove(this);
	}
	
	protected override void OnClick()
	{
		base.OnClick();
		SceneTournament.self.ButtonClick(action);
	}
}
