/*
 * Forwards its inspector-set action to the linked LotteryItemUI when clicked.
 */
using UnityEngine;

using AE;

/// <summary>
/// Lottery item UI button.
/// </summary>
public class LotteryItemUIButton : AE.Button
{
	public enum Action
	{
		OpenChest,
		BuyMore,
	}
	
	public Action action;
	public LotteryItemUI itemUI;

	protected override void Awake()
	{
		base.Awake();
	}
	
	#region Button Callbacks
	
	protected override void OnClick()
	{
		base.OnClick();

		itemUI.ButtonClick(action);
	}
	
	#endregion Button Callbacks
}
