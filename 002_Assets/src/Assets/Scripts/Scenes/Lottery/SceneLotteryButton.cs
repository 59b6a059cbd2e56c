/*
 * Lottery scene button: after the base click handling, sends its configured Action to
 * SceneLottery's static instance.
 */
using UnityEngine;
using AE;

public class LotteryButton : AE.Button {
	public enum Action {
		OpenChest,
		OpenChestCancel,
		Key_BronzeToSilver,
		Key_SilverToGold,
		key_GoldToCristal,
		ExchangeKey_YES,
		ExchangeKey_NO,
		NoKeysDismiss
	}

	public Action action;

	protected override void OnClick () {
		base.OnClick ();
		SceneLottery.self.ButtonClick( action );
	}
}
