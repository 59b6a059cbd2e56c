using UnityEngine;

using AE;

/// <summary>
/// Lottery popup loot button.
/// </summary>
public class LotteryPopupLootButton : AE.Button
{
	public enum Action
	{
		DismissPopup,
	}

	public Action action;
	
	protected override void OnClick()
	{
		base.OnClick();

		// Goes through Instance, which creates the popup if none exists.
		LotteryPopupLoot.Instance.ButtonClick(action);
	}
}
