/*
 * Runs one battle inside a flowgraph scene. init finds the battle controller and handler,
 * subscribes to the handler's events and starts the resource loader, whose completion marks the
 * scene ready. initDelayed then waits in a coroutine for pending server requests and merges the
 * explore response with data the encounter screen left in a static. It hands the result to the
 * controller to place units. Handler events feed kills, experience, gems and loot into the battle
 * info, and the battle's end sends the flowgraph down a won or lost branch. The string-array
 * methods are console commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AE;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Utils;
using UnityEngine;

public class BattleScene : FlowgraphScene, IResourceAsyncLoaderListener
{
	/// <summary>
	/// Stays null until the enter coroutine fills it. A null value when the loader hides brings up
	/// the error dialog, and kill handling stops early on it.
	/// </summary>
	public BattleInfo battleInfo;

	public ResourseAsyncLoaderController resourceAsyncLoader;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no battle scene is alive.
	/// </summary>
	public static BattleScene self;

	/// <summary>
	/// Falls back to Single while no battle info has arrived, so callers can read the mode before
	/// the enter coroutine finishes.
	/// </summary>
	public BattleMode Mode
	{
		get
		{
			if (this.battleInfo != null)
			{
				return this.battleInfo.mode;
			}
			return BattleMode.Single;
		}
	}

	private void Awake()
	{
		BattleScene.self = this;
	}

	private void OnDestroy()
	{
		BattleScene.self = null;
	}

	public override void init()
	{
		base.init();
		PlayerInfo.sharedInstance.Load();
		// Each singleton is taken from this game object only when none is registered yet. A
		// missing component logs and returns early, which leaves the callbacks unsubscribed and
		// the loader not started.
		if (BattleController.Instance == null)
		{
			BattleController.Instance = base.GetComponent<BattleController>();
			if (BattleController.Instance == null)
			{
				GameConsole.LogError("Please add a battle controller first!");
				return;
			}
		}
		if (BattleHandler.Instance == null)
		{
			BattleHandler.Instance = base.GetComponent<BattleHandler>();
			if (BattleHandler.Instance == null)
			{
				GameConsole.LogError("Please add a battle handler first!");
				return;
			}
		}
		this.initializeCallbacks();
		// Locks every battle panel control, so the player cannot act while resources and server
		// data are still arriving.
		BattleController.Instance.battlePanel.overrideControl(BattlePanel.BattlePanelControls.All, false);
		// The loader reports back through the listener methods at the end of the class, and
		// OnFinished calls setReady.
		this.resourceAsyncLoader.registerListener(this);
		this.resourceAsyncLoader.StartLoad();
	}

	public override void dealloc()
	{
		// Restores the static state this battle may have changed: the time scale from initDelayed,
		// the handler subscriptions and several static overrides. The next scene then starts from
		// defaults.
		Time.timeScale = 1f;
		this.deinitializeCallbacks();
		UIPanelVictory.overrideNextSceneId = null;
		TempChargeBar.specificMonsterForCharge = null;
		BattleSlots.FindSelectedTargetWillSelectSpecificSlot = Slots.None;
		base.dealloc();
	}

	public override void initDelayed()
	{
		// A tick is 100 ns, so dividing by 10000 gives milliseconds. For example, 25,000,000 ticks
		// since the encounter screen started the battle prints 2500 ms.
		AE.Utils.printFormat("<color='orange'>Adventure => Battle Time : {0} ms!</color>", new object[]
		{
			(DateTime.Now.Ticks - QuestEncounterUI.goBattleStart) / 10000f
		});
		// The coroutine fills battleInfo and finishes the delayed init later. The player's time
		// scale is applied at once.
		base.StartCoroutine("WaitServerResponseOnEnter");
		Time.timeScale = PlayerInfo.sharedInstance.getTimeScale();
	}

	public override void OnLoaderVisibilityChanged(bool value)
	{
		base.OnLoaderVisibilityChanged(value);
		// When the loading screen hides and no battle info was obtained, the battle cannot start.
		// The dialog's result sends the player back to the map.
		if (!value && this.battleInfo == null)
		{
			PanelDialog panelDialog = PanelManager.findAllDialogs("popUpBattleError") as PanelDialog;
			if (panelDialog)
			{
				// Removing the handler before adding it keeps exactly one subscription, however
				// often the visibility changes.
				panelDialog.OnPanelResult -= new PanelPopUpHelper.PanelResultHandler(this.OnPanelErrorResult);
				panelDialog.OnPanelResult += new PanelPopUpHelper.PanelResultHandler(this.OnPanelErrorResult);
				PanelManager.showAllDialogs("popUpBattleError");
			}
		}
	}

	private void OnPanelErrorResult(DialogResult result)
	{
		PanelDialog panelDialog = PanelManager.findAllDialogs("popUpBattleError") as PanelDialog;
		if (panelDialog)
		{
			// The handler unsubscribes before the scene change, so it does not stay on the shared
			// dialog and fire again later.
			panelDialog.OnPanelResult -= new PanelPopUpHelper.PanelResultHandler(this.OnPanelErrorResult);
			SceneManager.sharedManager.changeSceneAsync("Map", null);
		}
	}

	public override void onPause(bool pause)
	{
		base.onPause(pause);
	}

	private void OnTurnEnded(Relation turn)
	{
	}

	private void OnUnitKilled(BattleSlotBase caster, BattleSlotBase target)
	{
		if (this.battleInfo == null)
		{
			Debug.LogError("Battle Info is NULL?! Ask Sam!");
			return;
		}
		// Only monster deaths count. The caster's kill list grows, the battle gains the monster's
		// experience, and each reward is recorded. A gem reward raises the gem total by count
		// times itemCount (5 gems with itemCount 2 adds 10), fires a loot-drop event and is also
		// added to ItemsGained. Other currency goes into ItemsGained without a drop event.
		// Non-currency items are both added and dropped. A null reward is logged with its index
		// and skipped.
		if (target.Fraction == Fractions.Monsters)
		{
			// Adds 1 kill. Level and boss type are stored only when the first kill of this monster
			// id and relation creates the entry.
			caster.kills.addOrIncreaseDataCount(target.Entity.CharacterID, target.Fraction, target.Relation, 1, target.AsMonster.Unit.Level, target.AsMonster.Unit.bossType);
			if (this.battleInfo != null)
			{
				this.battleInfo.addExperience(target.exp);
			}
			for (int i = 0; i < target.Entity.Rewards.Count; i++)
			{
				InventoryItemInfo inventoryItemInfo = target.Entity.Rewards[i];
				if (inventoryItemInfo != null)
				{
					if (inventoryItemInfo.itemType == RewardItemType.Currency)
					{
						if (inventoryItemInfo.currency != null && inventoryItemInfo.currency.currencyType == CurrencyType.Gem)
						{
							this.battleInfo.addGems(inventoryItemInfo.currency.count * inventoryItemInfo.itemCount);
							BattleHandler.Instance.callLootDropped(target, inventoryItemInfo, i);
						}
						this.battleInfo.ItemsGained.Add(inventoryItemInfo);
					}
					else
					{
						this.battleInfo.ItemsGained.Add(inventoryItemInfo);
						BattleHandler.Instance.callLootDropped(target, inventoryItemInfo, i);
					}
				}
				else
				{
					Debug.LogErrorFormat("Monster {0} has reward {1} NULL!", new object[]
					{
						target.Title,
						i
					});
				}
			}
		}
	}

	private void OnUnitDraggingEnded(BattleSlotBase unit)
	{
		BattleController.Instance.resetUI();
	}

	public void OnButtonMenu()
	{
		// Sends the flowgraph to its pause branch rather than pausing here.
		this.graph.syncNodes("OnPause", "Sync");
	}

	// the graph goes on to the side's result: won, or lost (the result the map reads back)
	private void OnBattleEnded(Relation winner)
	{
		// A loss is stored in the static R.lastBattleResult at once. A player win stores nothing
		// in this method.
		if (winner != Relation.Player)
		{
			R.lastBattleResult = new BattleResult();
			R.lastBattleResult.battleInfo = this.battleInfo;
			R.lastBattleResult.battleCompletionState = BattleCompletionState.Lost;
		}
		this.graph.syncNodes((winner == Relation.Player) ? "OnWon" : "OnLost", "Sync");
	}

	private void initializeCallbacks()
	{
		// These subscriptions must match deinitializeCallbacks one for one, because dealloc
		// removes exactly these. A handler left subscribed would keep this scene reachable from
		// the handler singleton.
		BattleHandler.Instance.OnTurnEnded += new BattleTurnCallback(this.OnTurnEnded);
		BattleHandler.Instance.OnUnitKilled += new BattleSlotsCallback(this.OnUnitKilled);
		BattleHandler.Instance.OnUnitDraggingEnded += new BattleSlotCallback(this.OnUnitDraggingEnded);
		BattleHandler.Instance.OnTurnSkipped += new BattleTurnCallback(this.Instance_OnTurnSkipped);
		BattleHandler.Instance.OnBattleEnded += new BattleTurnCallback(this.OnBattleEnded);
	}

	private void deinitializeCallbacks()
	{
		BattleHandler.Instance.OnTurnEnded -= new BattleTurnCallback(this.OnTurnEnded);
		BattleHandler.Instance.OnUnitKilled -= new BattleSlotsCallback(this.OnUnitKilled);
		BattleHandler.Instance.OnUnitDraggingEnded -= new BattleSlotCallback(this.OnUnitDraggingEnded);
		BattleHandler.Instance.OnTurnSkipped -= new BattleTurnCallback(this.Instance_OnTurnSkipped);
		BattleHandler.Instance.OnBattleEnded -= new BattleTurnCallback(this.OnBattleEnded);
	}

	private void Instance_OnTurnSkipped(Relation turn)
	{
		// When the ally turn is skipped, a half-made choice is dropped. A selected caster is
		// cleared first, otherwise a selected item, so at most one deselect happens.
		if (turn == Relation.Ally)
		{
			if (BattleController.Instance.SelectedSlot)
			{
				BattleController.Instance.DeselectCaster();
			}
			else if (BattleController.Instance.SelectedItem != null)
			{
				BattleController.Instance.DeselectItem();
			}
		}
	}

	public string monsterSkinScale(string[] parts)
	{
		// The first argument, parsed as a float with 0 as the fallback, becomes the static skin
		// scale offset. With no arguments the command only reports the current value.
		if (parts != null && parts.Length > 0)
		{
			BattleSlotMonster.offsetScale = Saga.Utils.Convert.toFloat(parts[0], 0f);
		}
		return "monsterSkinScale = " + BattleSlotMonster.offsetScale;
	}

	public string win(string[] parts)
	{
		// Ends the battle as a win without fighting. It snapshots each non-empty ally slot:
		// current HP, buffs and debuffs, kills and alive flag. Living units get the battle's
		// experience as it stands before the recount, and dead units get 0. The map loads with a
		// Won result only inside the server callback.
		BattleController.Instance.battlePanel.setTurn(Relation.Self);
		NotifyBattleUnitDataList notifyBattleUnitDataList = new NotifyBattleUnitDataList();
		BattleSlots allySlots = BattleController.Instance.AllSlots.AllNotEmpty().WithRelation(Relation.Ally);
		foreach (BattleSlotBase unitData in allySlots)
		{
			PersistentStatList persistentStatList = new PersistentStatList();
			persistentStatList.setStatValue(SkillStats.HP, unitData.statsRel.HP);
			PersistentActionList persistentActionList = new PersistentActionList();
			foreach (Effect current in unitData.effects)
			{
				// Only buffs and debuffs that are persistent actions are carried over in the
				// report.
				if (current.action.Type == SkillTypes.Buff || current.action.Type == SkillTypes.DeBuff)
				{
					PersistentAction persistentAction = current.action as PersistentAction;
					if (persistentAction != null)
					{
						persistentActionList.Add(persistentAction);
					}
				}
			}
			notifyBattleUnitDataList.Add(new NotifyBattleUnitData(unitData.Entity.UnitID, unitData.Slot, persistentStatList, persistentActionList, unitData.kills, unitData.Alive ? BattleController.Instance.battle.Experience : 0f, unitData.Alive));
		}
		// The totals are cleared and rebuilt only from hostiles still on the field. For example,
		// two remaining monsters each with a 3-gem reward of itemCount 1 give GemsGained 6.
		BattleController.Instance.battle.GemsGained = 0;
		BattleController.Instance.battle.Experience = 0f;
		BattleController.Instance.battle.ItemsGained = new InventoryItemInfoList();
		BattleSlots hostileSlots = BattleController.Instance.AllSlots.AllNotEmpty().WithRelation(Relation.Hostile);
		foreach (BattleSlotBase current2 in hostileSlots)
		{
			foreach (InventoryItemInfo current3 in current2.Entity.Rewards)
			{
				if (current3.itemType == RewardItemType.Currency && current3.currency != null && current3.currency.currencyType == CurrencyType.Gem)
				{
					BattleController.Instance.battle.GemsGained += current3.currency.count * current3.itemCount;
				}
				else if (current3.itemType == RewardItemType.Exp)
				{
					BattleController.Instance.battle.Experience += current3.itemCount;
				}
				else
				{
					BattleController.Instance.battle.ItemsGained.Add(current3);
				}
			}
		}
		// The coins argument is passed as 0. Items gained and used are attached after
		// construction.
		NotifyBattleData notifyBattleData = new NotifyBattleData(PlayerInfo.sharedInstance.playerId, BattleController.Instance.battle.MainQuestId, BattleController.Instance.battle.SubQuestId, BattleController.Instance.battle.Floor, 0, BattleController.Instance.battle.GemsGained, BattleController.Instance.battle.Experience, notifyBattleUnitDataList);
		notifyBattleData.ItemsGained = BattleController.Instance.battle.ItemsGained.ToItemRefList();
		notifyBattleData.ItemsUsed = BattleController.Instance.battle.ItemsUsed;
		UnifiedRequest instance = UnifiedRequest.Instance;
		instance.AppendRequest(new RequestMode[]
		{
			RequestMode.NotifyBattleFinished
		});
		instance.AppendInputField(InputParam.NotifyBattleData, notifyBattleData);
		instance.Send(delegate(DBOutput outputData)
		{
			BattleResult battleResult = new BattleResult();
			battleResult.battleInfo = BattleController.Instance.battle;
			battleResult.battleCompletionState = BattleCompletionState.Won;
			SceneManager.sharedManager.changeSceneAsync("Map", battleResult);
		});
		return "win";
	}

	public string sendBattle(string[] parts)
	{
		// Opens the mail client with a report. The subject is the localized quest name, escaped,
		// and the body is the battle info's string form.
		string arg = "battle.reports@mail.example";
		string arg2 = this.MyEscapeURL(LocalLang.findTextWithStringId(BattleController.Instance.battle.QuestName));
		string text = BattleController.Instance.battle.ToString();
		Application.OpenURL(string.Concat(new string[]
		{
			"mailto:",
			arg,
			"?subject=",
			arg2,
			"&body=",
			text
		}));
		return "Email sent to " + arg;
	}

	private string MyEscapeURL(string url)
	{
		// EscapeURL writes spaces as '+', which a mailto query keeps literally, so they become
		// %20. For example, "Dark Forest" becomes "Dark%20Forest".
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	public string battle(string[] parts)
	{
		// Arguments are quest id, encounter id and player id, in that order, and missing ones are
		// sent as empty strings. One batch asks for explore, inventory and party. The callback
		// joins them before loading the PVE scene.
		string text = (parts.Length < 1) ? string.Empty : parts[0];
		string text2 = (parts.Length < 2) ? string.Empty : parts[1];
		string text3 = (parts.Length < 3) ? string.Empty : parts[2];
		UnifiedRequest instance = UnifiedRequest.Instance;
		instance.AppendRequest(new RequestMode[]
		{
			RequestMode.Explore
		});
		instance.AppendRequest(new RequestMode[]
		{
			RequestMode.PlayerInventory
		});
		instance.AppendRequest(new RequestMode[]
		{
			RequestMode.PlayerParty
		});
		instance.AppendInputField(InputParam.PlayerID, text3);
		instance.AppendInputField(InputParam.QuestID, text);
		instance.AppendInputField(InputParam.EncounterID, text2);
		instance.Send(delegate(DBOutput data)
		{
			BattleInfo explore = data.Explore.battleInfo;
			explore.PlayerItems = data.Inventory.items;
			explore.PlayerUnits = data.Squad.units;
			SceneManager.sharedManager.changeSceneAsync(SceneIDs.PVE, explore);
		});
		return "Loading battle. Please wait...";
	}

	private IEnumerator WaitServerResponseOnEnter()
	{
		Debug.LogFormat("AE.UnifiedRequest.Requesting : {0}", new object[]
		{
			UnifiedRequest.Requesting
		});
		// Polls every 0.1 s until no unified request is in flight, because the battle info is read
		// from the last response's data.
		while (UnifiedRequest.Requesting)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// In the first tutorial step no encounter screen has prepared data, so an info is built
		// from the cached inventory and squad and takes the same path below.
		if (TutorialManager.Instance.CurrentStep == TutorialStep.State_01_00)
		{
			QuestEncounterUI.battleInfo = new BattleInfo();
			QuestEncounterUI.battleInfo.bossKilled = false;
			QuestEncounterUI.battleInfo.PlayerItems = PlayerData.Inventory.items;
			QuestEncounterUI.battleInfo.PlayerUnits = PlayerData.Squad.units;
			QuestEncounterUI.battleInfo.PersistentPlayerActions = PlayerData.Squad.Actions;
		}
		// The server's explore info supplies the battle itself. The boss flag, items, units and
		// persistent actions come from the encounter screen's static, which is then cleared so a
		// later battle cannot reuse it.
		if (QuestEncounterUI.battleInfo != null)
		{
			this.battleInfo = AE.UnifiedRequest.Data.Explore.battleInfo;
			this.battleInfo.bossKilled = QuestEncounterUI.battleInfo.bossKilled;
			this.battleInfo.PlayerItems = QuestEncounterUI.battleInfo.PlayerItems;
			this.battleInfo.PlayerUnits = QuestEncounterUI.battleInfo.PlayerUnits;
			this.battleInfo.PersistentPlayerActions = QuestEncounterUI.battleInfo.PersistentPlayerActions;
			QuestEncounterUI.battleInfo = null;
		}
		if (this.battleInfo == null)
		{
			// Without info the scene is still marked ready so loading can end. The visibility
			// handler then shows the error dialog.
			GameConsole.LogError("Battle info is null!\nTrying to retreive a saved one...");
			base.setReady();
		}
		else
		{
			// Only the first started encounter id is saved, and an existing key is left as it is.
			if (!UserPrefs.HasKey(UserPrefsKey.key_last_started_encounter_id))
			{
				UserPrefs.SetStringWithKey(UserPrefsKey.key_last_started_encounter_id, this.battleInfo.SubQuestId);
				AE.Utils.print("SAVED LAST ENCOUTER ID : " + UserPrefs.GetStringByKey(UserPrefsKey.key_last_started_encounter_id));
			}
			this.graph.setDataValue("battleInfo", this.battleInfo);
			// The PvP panel shows for every mode except Single.
			if (this.battleInfo.mode != BattleMode.Single)
			{
				BattleController.Instance.battlePanel.panelPvP.SetActive(true);
			}
			else
			{
				BattleController.Instance.battlePanel.panelPvP.SetActive(false);
			}
		}
		// Camera setup and the 0.25 s wait run whether or not info exists.
		SceneBattle.self.battleHelper.SetCanvasesCamera();
		yield return new WaitForSeconds(0.25f);
		// with the graph the fight starts: the controller takes the battle info, places the squad and the first wave, the
		// input comes back on and the first turn begins
		if (this.battleInfo != null)
		{
			BattleController.Instance.setBattleInfo(this.battleInfo, delegate
			{
				BattleController.Instance.InitializePlayerUnits();
				BattleController.Instance.InitializeEnemies(this.battleInfo.WaveInfo.Monsters);
				EventSystemHelper.Instance.eventSystem.enabled = true;
				Input2D.Instance.enabled = true;
				BattleController.Instance.gameObject.SendMessage("OnMonstersPlaced");
				LoadingScreen.Instance.Hide(LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
			});
		}
		// Runs last, also when there is no battle info.
		base.initDelayed();
	}

	void IResourceAsyncLoaderListener.OnStarted()
	{
	}

	void IResourceAsyncLoaderListener.OnFinished()
	{
		// Marks the scene ready once all resources are loaded.
		AE.Utils.print("BattleScene.ResourseAsyncLoaderController.OnFinished!");
		base.setReady();
	}

	void IResourceAsyncLoaderListener.OnProgressChanged(float ratio)
	{
	}
}
