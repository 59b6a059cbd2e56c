/*
 * Yes/No button of the level-up popup; forwards its action to SceneTraining.ButtonClick.
 */
using UnityEngine;
using System;
using AE;

public class TrainingButton : Button
{
	public Action action = Action.LevelUpYes;

	public enum Action
	{
		LevelUpYes,
		LevelUpNo
	}

	protected override void OnClick ()
	{
		base.OnClick();
		SceneTraining.self.ButtonClick(action);
	}
}
