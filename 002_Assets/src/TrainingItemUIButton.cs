/*
 * Button on a training row that forwards its action to the assigned TrainingItemUI.
 */
using UnityEngine;
using AE;

public class TrainingItemUIButton : Button
{
	public TrainingItemUI trainItem;
	public Action action;

	protected override void OnClick ()
	{
		base.OnClick();
		trainItem.OnButtonClick(action);
	}

	public enum Action
	{
		UnitUpgrade,
		UnitInfo,
	}
}
