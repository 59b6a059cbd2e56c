/*
 * Runs the lottery screen from server answers: Enter asks for LotteryItems, stores the answer in
 * Data and lays it out through Refresh before the base scene entry runs. Opening a chest and
 * exchanging keys take two steps. First, OpenChest or AskExchange remembers the key kind in
 * openType or exchangeFrom and shows a confirmation popup. Then the confirming button in
 * ButtonClick sends the request that reads that field. After opening, keys and loot are updated
 * locally; after an exchange or a bought key, the whole LotteryItems answer is fetched again and
 * replaces Data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

using Saga.Common;
using Saga.Database;

using AE;

/// <summary>
/// The lottery chamber: one chest per key kind (bronze, silver, gold, diamond). A chest opens for keys of its kind
/// and gives the loot the server draws; lower keys can be exchanged for a key of the next kind.
/// The server's LotteryItems answer holds the chests and the player's keys (one entry per key kind).
/// </summary>
public class SceneLottery : Chamber
{
	/// <summary>
	/// A chest as the server describes it.
	/// </summary>
	[TypeConverter(typeof(JSONClassConverter<Chest>))]
	public class Chest : DbBase
	{
		[Db("ktype")]	public MiscItemKeyType type { get; set; }
		[Db("tid")]		public string title { get; set; }
		[Db("did")]		public string descIds { get; set; }	// description line ids, separated by ';'
		[Db("icon")]	public string icon { get; set; }
		[Db("price")]	public int price { get; set; }			// keys needed to open it
		[Db("xcnt")]	public int exchangeCount { get; set; }	// keys of this kind that make one key of the next kind
		[Db("minLvl")]	public int minLvl { get; set; }
		[Db("buy")]		public bool btBuyVisible { get; set; }	// its keys can be bought in the premium store

		/// <summary>
		/// Splits on ';' and drops empty parts, so "a;;b" gives two ids, and a null or empty
		/// descIds gives an empty array.
		/// </summary>
		public string[] desc
		{
			get { return string.IsNullOrEmpty(descIds) ? new string[0] : descIds.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries); }
		}
	}

	/// <summary>
	/// The chests of the lottery, one per key kind.
	/// </summary>
	[TypeConverter(typeof(JSONTableConverter<ChestList, Chest>))]
	public class ChestList : DbTable<Chest>
	{
		public Chest FindByType(MiscItemKeyType type)
		{
			return Find(obj => obj.type == type);
		}
	}

	#region UI Parts

	/// <summary>
	/// The first entry is the template that Refresh clones when there are more chests than entries.
	/// </summary>
	public List<LotteryItemUI> items;

	public TMPro.TextMeshPro lb_no_keys_title;
	public TMPro.TextMeshPro lb_no_keys_desc;

	#endregion UI Parts

	public static SceneLottery self;

	public LotteryItemsResponse Data { get; private set; }

	/// <summary>
	/// Set by OpenChest and read by SendOpenChest once the player confirms the popup.
	/// </summary>
	MiscItemKeyType openType;
	/// <summary>
	/// Set by AskExchange only when the player holds enough keys; read by SendExchange.
	/// </summary>
	MiscItemKeyType exchangeFrom;

	public static string KeyIcon(MiscItemKeyType type)
	{
		return global::KeyIcon.IconByMiscItemType(type);
	}

	protected override void Awake()
	{
		base.Awake();
		self = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		self = null;
	}

	protected override void Enter()
	{
		AETopMenu.OnLeaveSceneDelegated = (() => {
			Utils.LoadLastLevel();
			return;
		});

		// Subscribed here and removed in Exit, so key purchases refresh the lottery only while it
		// is entered.
		BuyPremiumPopUp.Instance.del_OnBuyValid += OnBuyValid;

		AETopMenu.self.RequestData((AE.voidEmpty finilize) =>
		{
			UnifiedRequest.Instance.AppendRequest(RequestMode.LotteryItems);
			UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			UnifiedRequest.Instance.Send((DBOutput data) =>
			{
				Data = data.LotteryItems;
				Refresh();
				finilize();

				base.Enter();
			});
		});
	}

	protected override void Exit()
	{
		BuyPremiumPopUp.Instance.del_OnBuyValid -= OnBuyValid;
		base.Exit();
	}

	void OnBuyValid(BuyPremiumPopUp.Mode mode, int count)
	{
		if (mode != BuyPremiumPopUp.Mode.Keys)
			return;

		// bought keys: the server holds the new counts
		UnifiedRequest.Instance.AppendRequest(RequestMode.LotteryItems);
		UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		UnifiedRequest.Instance.Send((DBOutput data) =>
		{
			Data = data.LotteryItems;
			Refresh();
		});
	}

	public void Refresh()
	{
		// Each clone sits 10.24 units to the right of the template for each step of its index:
		// with one entry and three chests, clones land at 10.24 and 20.48.
		while (items.Count < Data.chests.Count)
		{
			LotteryItemUI clone = (UnityEngine.GameObject.Instantiate(items[0]) as LotteryItemUI);
			clone.transform.parent = items[0].transform.parent;
			clone.transform.localPosition = items[0].transform.localPosition + (Vector3.right * (items.Count * 10.24f));
			items.Add(clone);
		}

		for (int i = 0; i < items.Count; i++)
		{
			// Entries past the chest count are hidden, not destroyed, so a later answer with more
			// chests reuses them.
			items[i].gameObject.SetActive(i < Data.chests.Count);
			if (i < Data.chests.Count)
			{
				items[i].SetData(Data.chests[i]);
			}
		}
	}

	public int KeysCount(MiscItemKeyType type)
	{
		// Keys are matched by miscItemAttribute against the kind's int value; a kind with no entry
		// counts as 0.
		InventoryItemInfo key = Data.userKeys.Find(obj => obj.misc.miscItemAttribute == (int)type);
		return key == null ? 0 : key.itemCount;
	}

	void TakeKeys(MiscItemKeyType type, int count)
	{
		// Lowers the kind's count and the map's key total locally, with no request of its own.
		InventoryItemInfo key = Data.userKeys.Find(obj => obj.misc.miscItemAttribute == (int)type);
		key.itemCount -= count;
		PlayerData.MapInfo.TotalLotteryKeysCount -= count;
	}

	/// <summary>
	/// Asks to open the chest of the given key kind (the player has its keys).
	/// </summary>
	public void OpenChest(MiscItemKeyType type)
	{
		openType = type;
		AEPopup.GetPopUpByID("lottery_open_chest").Show();
	}

	void SendOpenChest()
	{
		Chest chest = Data.chests.FindByType(openType);
		// Copied before sending, so the answer uses the kind and chest of this request even if
		// openType changes while it is pending.
		MiscItemKeyType type = openType;

		UnifiedRequest.Instance.AppendRequest(RequestMode.LotteryOpenChest);
		UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		UnifiedRequest.Instance.AppendInputField(InputParam.ChestKeyType, (int)type);
		UnifiedRequest.Instance.Send((DBOutput data) =>
		{
			InventoryItemInfoList loot = data.LotteryLootItems.items;

			TakeKeys(type, chest.price);
			Utils.InventoryItemsAdd(PlayerData.Inventory.items, loot);
			AETopMenuGems.self.AddGems(loot, true);
			Refresh();

			// The loot popup waits for the chest animation to be dismissed; the handler clears
			// itself so it runs once.
			LotteryChestAnimHandler.Instance.del_OnDismissAnim = () =>
			{
				LotteryChestAnimHandler.Instance.del_OnDismissAnim = null;
				LotteryPopupLoot.Instance.Show(loot, type);
			};
			LotteryChestAnimHandler.Instance.Show(type);
		});
	}

	void AskExchange(MiscItemKeyType from)
	{
		Chest chest = Data.chests.FindByType(from);
		if (KeysCount(from) < chest.exchangeCount)
		{
			lb_no_keys_title.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_title1");
			// The description id is built from the kind's int value plus one, e.g. a kind with
			// value 0 reads pop_ltr_no_keys_desc1.
			lb_no_keys_desc.text = LocalLang.findTextWithStringId("pop_ltr_no_keys_desc" + ((int)from + 1));
			AEPopup.GetPopUpByID("lottery_no_keys").Show();
			return;
		}

		exchangeFrom = from;
		AEPopup.GetPopUpByID("lottery_exchange_keys").Show();
	}

	void SendExchange()
	{
		MiscItemKeyType from = exchangeFrom;
		int count = Data.chests.FindByType(from).exchangeCount;

		UnifiedRequest.Instance.AppendRequest(RequestMode.LotteryItems);
		UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		// from + 1 is the next kind in the enum: with an exchangeCount of 5, five keys of this
		// kind go and one of the next kind comes in.
		UnifiedRequest.Instance.AppendInputField(AddKeyParam(from), -count);
		UnifiedRequest.Instance.AppendInputField(AddKeyParam(from + 1), 1);
		UnifiedRequest.Instance.Send((DBOutput data) =>
		{
			Data = data.LotteryItems;
			// The total moves by 1 - count, e.g. -4 for an exchangeCount of 5.
			PlayerData.MapInfo.TotalLotteryKeysCount += 1 - count;
			Refresh();
		});
	}

	static InputParam AddKeyParam(MiscItemKeyType type)
	{
		switch (type)
		{
			case MiscItemKeyType.BronzeKey: return InputParam.AddKeyBronze;
			case MiscItemKeyType.SilverKey: return InputParam.AddKeySilver;
			case MiscItemKeyType.GoldKey: return InputParam.AddKeyGold;
			// Any kind other than bronze, silver and gold maps to the diamond parameter.
			default: return InputParam.AddKeyDiamond;
		}
	}

	#region Button Callbacks

	public void ButtonClick(LotteryButton.Action action)
	{
		// Each popup is hidden before its request is sent; the three exchange buttons go through
		// AskExchange's key check first.
		switch (action)
		{
			case LotteryButton.Action.OpenChest:
				AEPopup.GetPopUpByID("lottery_open_chest").Hide();
				SendOpenChest();
				break;

			case LotteryButton.Action.OpenChestCancel:
				AEPopup.GetPopUpByID("lottery_open_chest").Hide();
				break;

			case LotteryButton.Action.Key_BronzeToSilver:
				AskExchange(MiscItemKeyType.BronzeKey);
				break;

			case LotteryButton.Action.Key_SilverToGold:
				AskExchange(MiscItemKeyType.SilverKey);
				break;

			case LotteryButton.Action.key_GoldToCristal:
				AskExchange(MiscItemKeyType.GoldKey);
				break;

			case LotteryButton.Action.ExchangeKey_YES:
				AEPopup.GetPopUpByID("lottery_exchange_keys").Hide();
				SendExchange();
				break;

			case LotteryButton.Action.ExchangeKey_NO:
				AEPopup.GetPopUpByID("lottery_exchange_keys").Hide();
				break;

			case LotteryButton.Action.NoKeysDismiss:
				AEPopup.GetPopUpByID("lottery_no_keys").Hide();
				break;
		}
	}

	#endregion Button Callbacks
}
