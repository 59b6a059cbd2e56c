/*
 * Runs the screen for one adventure or dungeon floor, from entering the quest to leaving it. Enter
 * reads the started quest from UserPrefs and hooks popups, the fast menu and the shared
 * UnifiedRequest. It then hands requestTopMenuData to the top menu; once data arrives, that
 * callback fills quest and squad info and calls init_encounters. init_encounters builds the
 * encounter grid, stores each encounter's status in iniStats, decides QuestComplete, runs the
 * last-floor dungeon countdown and then claims rewards or keys. During play the encounter, chest,
 * trap and experience methods change state, and UpdateQuestProgress sends only the statuses that
 * differ from iniStats. Leave, descend and teleport queue requests on UnifiedRequest, and
 * OnWillSendRequest clears the started-quest key once a leave or complete is queued.
 */
using UnityEngine;
using System.Collections.Generic;
using Saga.Database.Entities;
using AE;
using Saga.Database;
using Saga.Security;
using Saga.Common;

/// <summary>
/// Used as a single live instance reached through the static self, which Awake sets and OnDestroy
/// clears.
/// </summary>
public class SceneAdventures: Chamber
{
    // CONSTANTS
    private const int ticksAmplifier = 1000;

    // ===========================================================================
    // Public
    // ===========================================================================
	public QuestEncounterUI encounterSample;
	public Transform encsRoot;
	/// <summary>
	/// Sized in on_quest_receive to the grid's width and height plus a margin.
	/// </summary>
	public tk2dSlicedSprite enc_bg1;
	public tk2dSlicedSprite enc_bg2;
	public tk2dBaseSprite quest_icon;
	public TMPro.TextMeshPro lb_qtitle;
	/// <summary>
	/// Enabled only while the last-floor dungeon countdown runs; otherwise lb_quest_floor is shown
	/// in its place.
	/// </summary>
	public TMPro.TextMeshPro lb_qtimer;
	/// <summary>
	/// update_timer writes the same countdown text here whenever this label is active in the
	/// hierarchy.
	/// </summary>
	public TMPro.TextMeshPro lb_qpoptimer;
	public TMPro.TextMeshPro lb_quest_dificulty;
	public TMPro.TextMeshPro lb_quest_floor;

	public TMPro.TextMeshPro lb_inv_count_max;
	public TMPro.TextMeshPro lb_floor_clear_exp_earned;
	public TMPro.TextMeshPro lb_floor_clear_exp_to_next_lvl;
	public TMPro.TextMeshPro lb_qst_complete_not_clear_ttl;

	/// <summary>
	/// Filled from GetReceiveKeyIcon just before the quest-complete-not-clear popup opens.
	/// </summary>
	public SpriteRenderer icon_key_qst_complete_not_clear;
	public SpriteRenderer icon_key_descend;
    public Color c_lvl;
	public SpriteRenderer received_unit_icon;
    public Camera camMain;

	/// <summary>
	/// These four roots are switched by on_splash between the grid view and the unit info view.
	/// </summary>
	public GameObject top_adv;
	public GameObject top_info;
	public GameObject encs;
	public GameObject squad;

    /// <summary>
    /// Cloned by coAnimateTrapImmunity over a trapped encounter and destroyed 1.5 seconds later.
    /// </summary>
    public SkeletonAnimation trap_immune_sample;

	/// <summary>
	/// Indexed in parallel with battleSlots in UpdateSquadUI, so it needs at least as many entries
	/// as there are battle slots.
	/// </summary>
	public AdventureSquadUnit[] squadUnits;
	public ReceiveCharAnim charAnimSample;
	/// <summary>
	/// Shows the non-currency chest items passed to ShowChestContent.
	/// </summary>
	public AdventureChestControl chestControl;
	/// <summary>
	/// Template passed to AdventureTrapNotifier.GetFreeNotifier, which supplies the notifier that
	/// ShowTrap uses.
	/// </summary>
	public AdventureTrapNotifier trapNotifierSample;

	[HideInInspector]
	public RequestPlayerParty.PlayerPartyResult party;
	[HideInInspector]
	public RequestPlayerInventory.PlayerInventoryResult inventory;

	/// <summary>
	/// Created on first access to CharAnim and reused after that.
	/// </summary>
	ReceiveCharAnim _charAnim;

	public bool needInventoryCheck;

    [HideInInspector]
    public bool trapApplied;

    public bool inventoryFull;

    [HideInInspector]
    public InventoryItemInfoList lootItems = new InventoryItemInfoList();

	[HideInInspector]
	public int expForFloor;

	/// <summary>
	/// Static so it can be read without the scene instance; it is set when a teleport is paid and
	/// reset on Enter.
	/// </summary>
	public static bool Teleported;
    
    /// <summary>
    /// Both flags are set when a leave or complete request is queued, and OnWillSendRequest reads
    /// them on the next send.
    /// </summary>
    bool _leaveQuest;
    bool _completeQuest;

    BattleSlots battleSlots;

	int _rows, _cols;

    List<QuestEncounterUI> _encs = new List<QuestEncounterUI>();
	/// <summary>
	/// Maps an encounter Id string to its status as an int at the last sync; UpdateQuestProgress
	/// and AddExperience use it as the baseline for detecting changes.
	/// </summary>
	Dictionary<string, int> iniStats = new Dictionary<string, int>();

	/// <summary>
	/// Holds -1 when no countdown runs; update_timer only works while this is positive.
	/// </summary>
	long timerStarted;
	/// <summary>
	/// Countdown length in the same units as Utils.Miliseconds, set from floor.ticks *
	/// ticksAmplifier.
	/// </summary>
	long timerLength;

	/// <summary>
	/// Holds the last reward-claim response, which the unit, popup and experience handlers read
	/// after the claim.
	/// </summary>
	RequestDungeonClaimRewards.Data dataRewards;
	float expAnimTime = 0.2f;

	public SceneAdventures() { }

	/// <summary>
	/// Points at the live scene between Awake and OnDestroy, and is null otherwise.
	/// </summary>
	public static SceneAdventures self = null;

	/// <summary>
	/// Builds the receive-character animation on first use and places it under the camera manager's
	/// overAll root at its local origin.
	/// </summary>
	public ReceiveCharAnim CharAnim
	{
		get
		{
			if(_charAnim == null)
			{
				_charAnim = Instantiate(charAnimSample);
				_charAnim.transform.parent = CameraManager.self.overAll.transform;
				_charAnim.transform.localPosition = Vector3.zero;
			}

			return _charAnim;
		}
	}

	/// <summary>
	/// Set after entering to quest_dungeon, quest_campaign or quest_adventure, and used as the
	/// analytics category for quest events.
	/// </summary>
	public static string gaQuestEventCategory
	{
		get;
		private set;
	}

	public static string gaQuestFloorID
	{
		get;
		private set;
	}

	public static string gaQuestID
	{
		get;
		private set;
	}

	public static int gaMonsterLevel
	{
		get;
		private set;
	}

	/// <summary>
	/// Always false for dungeons, because only adventure info carries a quest Type.
	/// </summary>
	private bool QuestIsRandom
	{
		get
		{
			return isDungeon ? false : infoAdventure.Type == QuestType.Random;
		}
	}

	/// <summary>
	/// on_quest_receive assigns only the one of these two that matches isDungeon, so the members
	/// below check isDungeon before reading either.
	/// </summary>
	public RequestEnterAdventureInfo.RequestEnterAdventureInfoResult infoAdventure { get; private set; }
	public RequestEnterDungeonInfo.RequestEnterDungeonInfoResult infoDungeon { get; private set; }

	public string QuestID { get; private set; }

    /// <summary>
    /// Zero-based; adventures always report 0, which also keys the key-claim record as "QuestID_0".
    /// </summary>
    public int CurrentFloor { get { return isDungeon ? infoDungeon.currentFloor : 0; } }
    public DungeonFloor Floor { get { return isDungeon ? infoDungeon.floor : infoAdventure.adventureInfo.floor; } }
	/// <summary>
	/// With floorCount 3, only currentFloor 2 counts as the last floor; adventures never do.
	/// </summary>
	public bool LastFloor { get { return isDungeon ? infoDungeon.currentFloor == infoDungeon.floorCount - 1 : false; } }
    public int StaminaCost { get { return isDungeon ? infoDungeon.stamina_cost : infoAdventure.stamina_cost; } }

	/// <summary>
	/// True as soon as any slot is alive; an empty squad gives false.
	/// </summary>
	public bool IsSquadAlive
	{
		get
		{
			foreach(BattleSlotBase slot in battleSlots)
				if(slot.Alive)
					return true;

			return false;
		}
	}

    /// <summary>
    /// True only on a non-last dungeon floor that reports floor experience and has at least one
    /// mandatory quest already Complete.
    /// </summary>
    public bool DungeonStairsJustOpened
    {
        get
        {
            if(isDungeon && infoDungeon.floorExperience != 0)
            {
                if(LastFloor)
                    return false;

                for(int i = 0; i < infoDungeon.floor.dungeonQuests.Count; i++)
                {
                    DungeonQuest dq = infoDungeon.floor.dungeonQuests[i];
                    if(dq.status == Saga.Common.QuestStatus.Complete && dq.isMandatory)
                        return true;
                }
            }

            return false;
        }
    }

	/// <summary>
	/// True when every quest on the floor is Complete, so an empty quest list counts as cleared.
	/// </summary>
	public bool FloorCleared
    {
        get
        {
            DungeonQuestList questList = isDungeon ? infoDungeon.floor.dungeonQuests : infoAdventure.adventureInfo.floor.dungeonQuests;

            for(int i = 0; i < questList.Count; i++)
                if(questList[i].status != Saga.Common.QuestStatus.Complete)
                    return false;

            return true;
        }
    }

	/// <summary>
	/// Immune either through the status bar flag or through any party action with the TrapImmune
	/// stat whose timer has not run out.
	/// </summary>
	public bool IsSquadTrapImmune
	{
		get
		{
			if(PlayerData.StatusBarInfo.HasTrapImmune)
				return true;
			else
			{
                for(int i = 0; i < party.Actions.Count; i++)
                { 
                    PersistentAction pa = party.Actions[i];
					if(pa.Stats == SkillStats.TrapImmune && !PATimerHanlder.TimeIsUpForPersistentAction(pa))
						return true;
                }

				return false;
			}
		}
	}

    public bool isDungeon { get; private set; }
	public bool QuestComplete { get; private set; }

    /// <summary>
    /// Registers the singleton before any Enter can run.
    /// </summary>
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

	/// <summary>
	/// Advances the dungeon countdown once per frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		update_timer();
	}

	// ===========================================================================
	// Logic
	// ===========================================================================
	protected override void Enter()
	{
		// Resets the per-visit state, because the same scene object is entered again for every
		// quest or floor.
		timerStarted = -1;
		expForFloor = 0;
		needInventoryCheck = true;
		trapApplied = false;
		Teleported = false;
		_leaveQuest = false;
		_completeQuest = false;
        showUnitInfo = false;
        floorClearedAndProceeds = false;
        // The unit info panel stays hidden until on_splash opens it.
        AEUnitInfo.self.gameObject.SetActive(false);
        lootItems.Clear();
		
		// These keys tell which quest was started; for a dungeon, CurrentFloor and infoDungeon are
		// only filled once the request answers.
		isDungeon = UserPrefs.GetBoolWithKey(UserPrefsKey.key_started_quest_is_dungeon);
		QuestID = UserPrefs.GetStringByKey(UserPrefsKey.key_started_quest_id);

		lb_qtimer.GetComponent<Renderer>().enabled = false;
		lb_quest_floor.gameObject.SetActive(isDungeon);

		// Each handler added here is removed in Exit; if the two lists drift apart, handlers keep
		// firing for a scene that has already left.
		AEPopup.GetPopUpByID("alarm_end").OnWillShow += alarm_end_on_will_show;
		AEPopup.GetPopUpByID("alarm_end").OnWillHide += alarm_end_on_will_hide;
		AEPopup.GetPopUpByID("trap").OnDidHide += CheckKeyAndClaim;

        FastMenu.self.del_OnLeave += fast_menu_on_leave;

        AE.UnifiedRequest.del_OnWillSendAnyRequest += OnWillSendRequest;

		UnityEngine.MonoBehaviour.print("SCENE ADVENTURE INIT isDungeon : " + isDungeon + " player id : " + PlayerInfo.sharedInstance.playerId + " quest id : " + QuestID + " timerEnded : " + UserPrefs.GetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended));
        // base.Enter is not called here; requestTopMenuData calls it inside its request callback,
        // so the scene only activates once quest data exists.
        AETopMenu.self.RequestData(requestTopMenuData);
	}

	/// <summary>
	/// Reverses exactly the subscriptions made in Enter.
	/// </summary>
	protected override void Exit()
	{
		base.Exit();

        // Tears down any level-up animation that is still running before the scene exits.
        LevelUpAnimHandler.Destroy();

		AEPopup.GetPopUpByID("alarm_end").OnWillShow -= alarm_end_on_will_show;
		AEPopup.GetPopUpByID("alarm_end").OnWillHide -= alarm_end_on_will_hide;
		AEPopup.GetPopUpByID("trap").OnDidHide -= CheckKeyAndClaim;

		FastMenu.self.del_OnLeave -= fast_menu_on_leave;

        AE.UnifiedRequest.del_OnWillSendAnyRequest -= OnWillSendRequest;
	}

	protected override void OnApplicationQuit()
	{
		if(Active)
		{
		}
	}

	/// <summary>
	/// Runs once per entry after on_quest_receive has set Floor, _rows and _cols. Besides building
	/// the grid, it decides whether the quest is complete and whether to claim rewards or keys.
	/// </summary>
	private void init_encounters()
	{
        // Starts true and is cleared by the loop below.
        QuestComplete = true;
		iniStats.Clear();
        
        // Each grid step is twice this size, so neighbouring cells sit 4.32 apart.
        Vector2 gridCell = new Vector2(2.16f, 2.16f);

        // Destroys the cells from a previous entry before creating new ones, so every entry starts
        // from an empty list.
        while(_encs.Count != 0)
        {
            QuestEncounterUI enc = _encs[0];
            _encs.RemoveAt(0);
            Destroy(enc.gameObject);
        }

		// Creates exactly one cell per encounter on this floor.
		while(_encs.Count < Floor.dungeonQuests.Count)
		{
			QuestEncounterUI enc = Instantiate(encounterSample);
			enc.transform.parent = encsRoot;
			_encs.Add(enc);
		}

		for(int i = 0; i < Floor.dungeonQuests.Count; i++)
		{
			DungeonQuest dq = Floor.dungeonQuests[i];

			// Add throws on a duplicate Id, so encounter Ids must be unique on a floor; the Clear
			// above lets this run again on a later entry.
			iniStats.Add(dq.Id.ToString(), (int)dq.status);

			// A dungeon floor that is not the last one can never count as complete; elsewhere, any
			// mandatory encounter that is not Complete clears the flag.
			if(isDungeon && infoDungeon.currentFloor != infoDungeon.floorCount - 1)
				QuestComplete = false;

			else if(QuestComplete && dq.isMandatory && dq.status != Saga.Common.QuestStatus.Complete)
				QuestComplete = false;

			QuestEncounterUI encUI = _encs[i];
			encUI.gameObject.SetActive(true);
			// Centres the grid on the root: with _cols 3, X 0 gives x = -6.48 + 0 + 2.16 = -4.32
			// and X 2 gives 4.32. y falls as Y grows, and z decreases by 0.1 per row so lower rows
			// draw in front.
			encUI.transform.localPosition = new Vector3(-_cols * gridCell.x + 2 * dq.X * gridCell.x + gridCell.x, _rows * gridCell.y - (2 * dq.Y * gridCell.y + gridCell.y), -0.1f * dq.Y);
			encUI.SetQuest(dq);
		}

		// The fast menu's leave button depends on QuestComplete, so this call must follow the
		// loop.
		fast_menu_refresh();

		// Cover states are applied only after every cell has its quest, because a cell's state may
		// depend on its neighbours.
		foreach(QuestEncounterUI encUI in _encs)
            encUI.ApplyCoverState();

		// The timer-ended flag is only set at the end of this method, after the reward branch has
		// read it.
		bool dungeonLastFloorAndComplete = isDungeon && QuestComplete && LastFloor;
		if(dungeonLastFloorAndComplete)
		{
			// Handles a countdown that ran out while the player was away; it shows the end alarm
			// at once, and timerStarted stays -1 so update_timer does nothing.
			if(!UserPrefs.GetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended))
			{
				long timerStart = UserPrefs.GetLongByKey(UserPrefsKey.key_dungeon_timer_start_time);
				timerLength = infoDungeon.floor.ticks * ticksAmplifier;

				if(Utils.Miliseconds > timerStart + timerLength)
				{
					UserPrefs.SetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended, true);
					lb_qtimer.GetComponent<Renderer>().enabled = false;
					lb_quest_floor.gameObject.SetActive(true);
					AEPopup.GetPopUpByID("alarm_end").Show();
					GoogleAnaliticsComponent.Instance.LogEvent("dungeon_timer", "elapsed", QuestID, 0);
				}
			}
		}

        else if(isDungeon && LastFloor && !UserPrefs.GetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended))
        {
            // This branch covers the last floor while it is still incomplete and the timer has not
            // ended. The start time is written to UserPrefs on the first visit only, so
            // re-entering resumes the same countdown.
            lb_qtimer.GetComponent<Renderer>().enabled = true;
            lb_quest_floor.gameObject.SetActive(false);
            timerLength = infoDungeon.floor.ticks * ticksAmplifier;

            if(!UserPrefs.HasKey(UserPrefsKey.key_dungeon_timer_start_time))
            {
                timerStarted = Utils.Miliseconds;

                UserPrefs.SetLongWithKey(UserPrefsKey.key_dungeon_timer_start_time, timerStarted);
                AESoundManager.Instance.PlaySFX("dungeon_alarm");
                
                AEPopup.GetPopUpByID("alarm_start").Show();
                GoogleAnaliticsComponent.Instance.LogEvent("dungeon_timer", "start", QuestID, 0);
            }

            else
                timerStarted = UserPrefs.GetLongByKey(UserPrefsKey.key_dungeon_timer_start_time);
        }

		if((!isDungeon && QuestComplete) || (isDungeon && QuestComplete && infoDungeon.currentFloor == infoDungeon.floorCount - 1))
		{
			// Rewards are only claimed if the quest is not already marked Complete; re-entering a
			// completed quest goes straight to CheckKeyAndClaim.
			if((isDungeon && infoDungeon.status != Saga.Common.QuestStatus.Complete) ||
				(!isDungeon && infoAdventure.status != Saga.Common.QuestStatus.Complete))
			{
				// quest complete rewards
				bool sendUnit = isDungeon ? !UserPrefs.GetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended) : false;
				// A dungeon asks for a unit reward only if its timer has not ended; adventures
				// never do.
				MonoBehaviour.print("claim rewards, SEND UNIT : " + sendUnit);
				AE.UnifiedRequest.Instance.AppendRequest(RequestMode.ClaimRewards);
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.GiveUnit, sendUnit);
				// In the response, the quest is marked Complete locally so a later init_encounters
				// will not claim again. Rewards are added to the inventory and gem display before
				// the popups run.
				AE.UnifiedRequest.Instance.Send((data) =>
					{
						if(isDungeon)
							infoDungeon.status = Saga.Common.QuestStatus.Complete;
						
						else
							infoAdventure.status = Saga.Common.QuestStatus.Complete;

						dataRewards = data.ClaimedRewards;

                        Utils.InventoryItemsAdd(PlayerData.Inventory.items, dataRewards.rewards);
                        AETopMenuGems.self.AddGems(dataRewards.rewards);

						GoogleAnaliticsComponent.Instance.LogEvent(gaQuestEventCategory, "win", !isDungeon && infoAdventure.Type == QuestType.Random ? infoAdventure.monsterLevel.ToString() : QuestID, 0);

						if(sendUnit && dataRewards.unitInfo.Count != 0)
							GoogleAnaliticsComponent.Instance.LogEvent("reward", gaQuestEventCategory, dataRewards.unitInfo[0].UnitID, 0);

						// Only logs analytics: gold is skipped, premium currency is logged as
						// gems, and every other item is logged with its id and count.
						for(int i = 0; i < dataRewards.rewards.Count; i++)
						{
							InventoryItemInfo ii = dataRewards.rewards[i];
							switch(ii.itemType)
							{
							case RewardItemType.Currency:
								switch(ii.currency.currencyType)
								{
								case CurrencyType.Gold:
									break;
								case CurrencyType.Premium:
                                    GoogleAnaliticsComponent.Instance.LogEvent("reward", gaQuestEventCategory, "currency_gems", ii.currency.count);
									break;
								}
								break;
							default:
								GoogleAnaliticsComponent.Instance.LogEvent("reward", gaQuestEventCategory, ii.itemID, ii.itemCount);
								break;
							}
						}

						NewEquipmentManager.Instance.AddEqupimentItems(dataRewards.rewards.ToArray());

						RefreshLevelPanel(false);

						// When the completion popup hides, pop_quest_complete_on_did_hide adds the
						// earned experience.
						AdventureQuestCompletePopUp.self.pop.OnDidHide += pop_quest_complete_on_did_hide;

						// With units in the reward, each unit is shown in turn through
						// pop_received_unit_on_did_hide, and the completion popup opens after the
						// last one; otherwise it opens at once.
						if(dataRewards.unitInfo.Count != 0)
						{
							indexChar = 0;
							CharAnim.ShowUnit(dataRewards.unitInfo[indexChar].Skin, true, ReceiveCharAnim.HideMode.DismissToCamp);
							CharAnim.delOnComplete += pop_received_unit_on_did_hide;

							PlayerData.PlayerUnits.units.AddRange(dataRewards.unitInfo);
						}

						else
							AdventureQuestCompletePopUp.self.Show(dataRewards);
					});
			}

			else
				CheckKeyAndClaim();

			// Completes the top menu's data request after the claim has been queued, without
			// waiting for its response.
			finilizeRequestData();
		}
		
		else
		{
			// Here the quest is not complete, so the screen is finalised and the key check runs at
			// once.
			finilizeRequestData();
			CheckKeyAndClaim();
		}

        // Marks the timer as ended after a completed last floor, so the next entry neither
        // restarts the countdown nor asks for a unit again.
        Debug.Log("BEFORE SET DUNGEON TIMER ENDED : " + dungeonLastFloorAndComplete);
        if(dungeonLastFloorAndComplete)
            UserPrefs.SetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended, true);
	}

	/// <summary>
	/// Decides whether leaving needs a confirmation. Any dungeon floor past the first counts as
	/// progress; otherwise at least two non-Ready encounters are needed: the first one gives 1 - 1
	/// = 0 and the second gives 1, which is above zero.
	/// </summary>
	private bool QuestHasProgress()
	{
		int finishingEncounters = 0;
		if(isDungeon && infoDungeon.currentFloor != 0)
			return true;

		foreach(DungeonQuest quest in Floor.dungeonQuests)
		{
			if(quest.status != Saga.Common.QuestStatus.Ready)
			{
				finishingEncounters++;

				if(finishingEncounters - 1 > 0)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Linear search over the floor's quests; returns null if no quest sits at that cell.
	/// </summary>
	private DungeonQuest GetQuestByXY(int x, int y)
	{
        foreach(DungeonQuest quest in Floor.dungeonQuests)
            if(quest.X == x && quest.Y == y)
                return quest;

        return null;
	}

    /// <summary>
    /// Returns null when no cell is found; the neighbour methods below use the result without a
    /// null check, so every in-bounds cell needs an encounter.
    /// </summary>
    QuestEncounterUI GetEncounterByXY(int x, int y)
    {
        foreach(QuestEncounterUI encUI in _encs)
            if(encUI.Encounter.X == x && encUI.Encounter.Y == y)
                return encUI;

        return null;
    }

	/// <summary>
	/// Shows the new-equipment badge and animates it to the current count; nothing happens while
	/// the count is zero.
	/// </summary>
	private void RefreshNewEquipment()
	{
		if(NewEquipmentManager.Instance.ItemsCount != 0)
		{
			RedNotifier newEquipMessages = RedNotifier.FindByID("new_equipment");

			if(!newEquipMessages.gameObject.activeSelf)
				newEquipMessages.gameObject.SetActive(true);

			newEquipMessages.AnimateNumber(NewEquipmentManager.Instance.ItemsCount);
		}
	}

	/// <summary>
	/// Shows the tavern tooltip at most once, recorded by a UserPrefs flag.
	/// </summary>
	private void NewUnitReceivedTooltip()
	{
		if(!UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_adv_tavern))
		{
			TutorialBehaviour.self.ShowAdventureTavernTooltip();
			UserPrefs.SetBoolWithKey(UserPrefsKey.key_tooltip_adv_tavern, true);
		}
	}

    /// <summary>
    /// Latch reset on Enter; once set, CheckKeyAndClaim does nothing for the rest of the visit.
    /// </summary>
    bool floorClearedAndProceeds;
	/// <summary>
	/// Called after chests, traps, popups and the quest-complete flow, so it must tolerate repeated
	/// calls; the latch above makes it act once.
	/// </summary>
	public void CheckKeyAndClaim()
	{
		Utils.print("CheckKeyAndClaim! FloorCleared : " + FloorCleared);

        if(floorClearedAndProceeds)
            return;

		// Acts only when every encounter on the floor is Complete.
		if(FloorCleared)
		{
            floorClearedAndProceeds = true;

			Utils.print("LastQuestID key receive : " + UserPrefs.GetStringByKey(UserPrefsKey.key_last_did_receieve_key_for_quest) + ", Current QuestID : " + QuestID);
			// The stored value "QuestID_floor", such as "q1_2", records which floor's key was
			// already claimed, so each floor claims its key once.
			if(!UserPrefs.GetStringByKey(UserPrefsKey.key_last_did_receieve_key_for_quest).Equals(QuestID + "_" + CurrentFloor))
			{
				UserPrefs.SetStringWithKey(UserPrefsKey.key_last_did_receieve_key_for_quest, QuestID + "_" + CurrentFloor);

				AE.UnifiedRequest.Instance.AppendRequest(RequestMode.ClaimKeyRewards);
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
				AE.UnifiedRequest.Instance.Send(OnKeysReceived);
			}
            else if(!isDungeon || isDungeon && LastFloor)
            {
                // The key was already claimed, so an adventure or the last dungeon floor leaves at
                // once; other dungeon floors stay open.
                FastMenuButton.GetByAction(FastMenuButton.Action.LeaveQuestComplete).PerformClick();
            }
		}
	}

	/// <summary>
	/// Only the first key in the response is shown; leaving waits until that popup hides.
	/// </summary>
	private void OnKeysReceived(DBOutput data)
	{
		AEItemReceivedPopup.ShowItem(data.KeyRewards.keys[0]);
		AEPopup.GetPopUpByID("receive_item").OnDidHide += on_key_item_shown_and_did_hide;
	}

	/// <summary>
	/// Unsubscribes first so this handler runs only once per key popup.
	/// </summary>
	private void on_key_item_shown_and_did_hide()
	{
        AEPopup.GetPopUpByID("receive_item").OnDidHide -= on_key_item_shown_and_did_hide;

        if(!isDungeon || LastFloor)
		    FastMenuButton.GetByAction(FastMenuButton.Action.LeaveQuestComplete).PerformClick();
	}

	/// <summary>
	/// collectUnits copies state from the current slots back into the unit list through ref. The
	/// stats are then recalculated, and each slot is pushed to the squad unit widget with the same
	/// index.
	/// </summary>
	public void UpdateSquadUI()
	{
		UnitInfoList infoList = party.units;
		BattleHandlerGenerator.self.BattleCalc.collectUnits(battleSlots, ref infoList);
		party.units = infoList;

		battleSlots = BattleHandlerGenerator.self.BattleCalc.calcStats(party.units, party.Actions);

		for(int i = 0; i < battleSlots.Count; i++)
            squadUnits[i].SetUnit(battleSlots[i]);
	}

    bool showUnitInfo;
    BattleSlotBase unitInfo;
    /// <summary>
    /// The info view only switches once the splash covers the screen; on_splash does the switch.
    /// </summary>
    public void UnitInfoShow(BattleSlotBase bsb)
    {
        unitInfo = bsb;
        SplashOverlay.self.OnSplashFull += on_splash;
        SplashOverlay.self.Splash(0.5f);
    }

	/// <summary>
	/// Records chest loot for the next quest update and the local inventory, logs drops, and adds
	/// gems to the top menu. A null list changes nothing and skips the key check.
	/// </summary>
	public void AddChestContent(InventoryItemInfoList ilist, Vector3 chestPosWorld, string encID)
	{
		UnityEngine.MonoBehaviour.print("CHEST ITEMS [" + encID + "] : " + (ilist != null ? ilist.ToJSON.ToString() : "null"));
		InventoryItemInfo ii;

		int gemsCount = 0;
		if(ilist != null)
		{
            lootItems.AddRange(ilist);
            Utils.InventoryItemsAdd(inventory.items, ilist);

			// Walks the list from the end; the list is only read here.
			for(int i = ilist.Count - 1; i >= 0; i--)
			{
				ii = ilist[i];

				if(ilist[i].itemType == RewardItemType.Currency)
					GoogleAnaliticsComponent.Instance.LogEvent("drop", "encounter", ii.itemID, ii.currency.count);
				else
					GoogleAnaliticsComponent.Instance.LogEvent("drop", "encounter", ii.itemID, ii.itemCount);

				// Premium currency adds up into gemsCount, and every equipment item is registered
				// as new and refreshes the inventory button.
				switch(ii.itemType)
				{
				case RewardItemType.Currency:
                    CurrencyType ct = ilist[i].currency.currencyType;

					switch(ct)
					{
					case CurrencyType.Gold:
						break;
					case CurrencyType.Premium:
                        gemsCount += ii.currency.count;
                        GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "given", "faucet_drop_encounter", ii.currency.count);
						break;
					}

					break;
				case RewardItemType.Equipment:
					NewEquipmentManager.Instance.AddEqupimentIDs(ii.Id);
					FastMenuButton.GetByAction(FastMenuButton.Action.Inventory).SetAction(FastMenuButton.Action.Inventory, true); // atualiza contagem de equipamentos novos
					break;
				}
			}

			// All gems from this chest go to the top menu as one animated addition.
			if(gemsCount != 0)
			{
				Vector3 gemsPosWorld = AETopMenuGems.self.transform.InverseTransformPoint(chestPosWorld) - Vector3.forward * 3.0f;
				AESoundManager.Instance.PlaySFX("buy_with_gems");
				AETopMenuGems.self.AddGems(gemsCount, true);
			}

			// A chest can be the last encounter, so the key check runs after the loot is counted.
			RefreshNewEquipment();
            CheckKeyAndClaim();
		}
	}

	/// <summary>
	/// Display only: it refreshes the gem display from its current value and shows the items. It
	/// removes currency entries from the caller's list, so that list is changed after the call.
	/// </summary>
	public void ShowChestContent(InventoryItemInfoList ilist, Vector3 chestPosWorld, string encID)
	{
		int gemsCount = 0;
		if(ilist != null)
		{
			for(int i = ilist.Count - 1; i >= 0; i--)
			{
				InventoryItemInfo ii = ilist[i];

				if(ii.itemType == RewardItemType.Currency && ii.currency.currencyType == CurrencyType.Premium)
					gemsCount += ii.currency.count;
			}

			if(gemsCount != 0)
			{
				Vector3 gemsPosWorld = AETopMenuGems.self.transform.InverseTransformPoint(chestPosWorld) - Vector3.forward * 3.0f;
				AESoundManager.Instance.PlaySFX("buy_with_gems");
				AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems);
			}

			// Currency is removed before showing, so a chest holding only currency shows nothing.
			if(ilist.Count != 0)
			{
				ilist.RemoveAll(obj => { return obj.itemType == RewardItemType.Currency; });
				if(ilist.Count != 0)
                    chestControl.ShowItems(chestPosWorld, ilist);
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself from the loot popup, then runs the key check and the equipment badge
	/// update.
	/// </summary>
	private void onReceiveItemHide()
	{
		AEPopup.GetPopUpByID("loot").OnDidHide -= onReceiveItemHide;
		CheckKeyAndClaim();
		RefreshNewEquipment();
	}

	/// <summary>
	/// Shows a trap notifier at the given world position, then runs the key check in case the trap
	/// was the floor's last encounter.
	/// </summary>
	public void ShowTrap(SkillInfo si, AdventureSquadUnit asUnit, Vector3 posW)
	{
		AdventureTrapNotifier trapNotifier = AdventureTrapNotifier.GetFreeNotifier(trapNotifierSample);
		trapNotifier.ShowTrap(si, posW, asUnit);
		CheckKeyAndClaim();
	}

	/// <summary>
	/// A quest id containing "_main" always gives the Enhancement key. Dungeon floors 0, 1 and 2
	/// map to Class, Skill and Enhancement, and floor 3 or above maps to Boss. Campaign adventures
	/// give Skill, and other adventures give Class.
	/// </summary>
	public SpriteSplit GetReceiveKeyIcon()
	{
		if(QuestID.Contains("_main"))
			return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Enhancement), RewardItemType.EventToken);
		else
		{
			if(isDungeon)
			{
				if(CurrentFloor == 0)
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Class), RewardItemType.EventToken);
				if(CurrentFloor == 1)
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Skill), RewardItemType.EventToken);
				if(CurrentFloor == 2)
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Enhancement), RewardItemType.EventToken);
				else
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Boss), RewardItemType.EventToken);
			}
			else
			{
				if(infoAdventure.Type == QuestType.Campaign)
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Skill), RewardItemType.EventToken);
				else
					return AE.Utils.GetSpriteIconByItemType(KeyIcon.IconByMiscItemType(MiscItemKeyType.Class), RewardItemType.EventToken);
			}
		}
	}

    /// <summary>
    /// Holds the target until coAnimateTrapImmunity copies it into a local.
    /// </summary>
    Transform currentTrapEnc;
    public void AnimateTrapImmunity(Transform currentTrapEnc)
    {
        this.currentTrapEnc = currentTrapEnc;
        StartCoroutine("coAnimateTrapImmunity");
    }

    System.Collections.IEnumerator coAnimateTrapImmunity()
    {
		// Copied before the first wait, so a second call that overwrites the field does not move
		// this animation.
		Transform tr = currentTrapEnc;
		yield return new WaitForSeconds(1.0f);

        SkeletonAnimation sa = Instantiate(trap_immune_sample);
        sa.transform.parent = tr;
        sa.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
        sa.AnimationName = "animation";

        yield return new WaitForSeconds(1.5f);
        Destroy(sa.gameObject);
    }

	/// <summary>
	/// Returns true only when RefreshLevelPanel reports a level up.
	/// </summary>
	public bool AddExperience(int exp, string questID = null)
	{
		// Zero experience is ignored and never triggers a level up.
		if(exp == 0)
			return false;

		// Without a quest id, experience is always applied. With one, it is applied only if the
		// encounter's status differs from its iniStats baseline, so an encounter already synced
		// cannot pay again. An unknown id makes the lookup throw.
		if(questID == null 
            || iniStats[questID] != (int)Floor.dungeonQuests.Find(obj => { return obj.Id == questID; }).status) // not re-using experience
		{
            AESoundManager.Instance.PlaySFX("exp_bar_fill");
			AETopMenu.self.Info.experienceCurrent += exp;
			return RefreshLevelPanel(true);
		}

		return false;
	}

	/// <summary>
	/// Clamping maps an off-grid neighbour onto the encounter itself: with Y 0, yU is 0, so qU is
	/// dq and its own status counts.
	/// </summary>
	public bool OpenEncounter(DungeonQuest dq, QuestEncounterCoverButton.Status encCoverState)
	{
		int yU = Mathf.Clamp(dq.Y - 1, 0, _rows - 1);
		int yD = Mathf.Clamp(dq.Y + 1, 0, _rows - 1);
		int xL = Mathf.Clamp(dq.X - 1, 0, _cols - 1);
		int xR = Mathf.Clamp(dq.X + 1, 0, _cols - 1);

		DungeonQuest qU = GetQuestByXY(dq.X, yU);
		DungeonQuest qD = GetQuestByXY(dq.X, yD);
		DungeonQuest qL = GetQuestByXY(xL, dq.Y);
		DungeonQuest qR = GetQuestByXY(xR, dq.Y);

		// The encounter opens when any orthogonal neighbour has left Ready, meaning it touches
		// explored ground.
		if(qU.status != Saga.Common.QuestStatus.Ready ||
			qD.status != Saga.Common.QuestStatus.Ready ||
			qL.status != Saga.Common.QuestStatus.Ready ||
			qR.status != Saga.Common.QuestStatus.Ready)
		{
			// Blocked covers skip the stamina check; otherwise too little stamina opens the refill
			// request and stops the opening.
			if(encCoverState != QuestEncounterCoverButton.Status.Blocked &&
				StaminaManager.Instance.Stamina < StaminaCost)
			{
				AETopMenuStamina.RefillStaminaRequest();
				return false;
			}

            // Already completed encounters keep Complete; any other status becomes Processing,
            // which UpdateQuestProgress later reports.
            if(dq.status != Saga.Common.QuestStatus.Complete)
                dq.status = Saga.Common.QuestStatus.Processing;

			return true;
		}

		return false;
	}

	/// <summary>
	/// Looks at all eight surrounding cells that lie inside the grid for a monster encounter in
	/// Processing.
	/// </summary>
	public bool HasTangentDiscoveredMonsterEncounter(DungeonQuest dq)
	{
		for(int xA = dq.X - 1; xA <= dq.X + 1; xA++)
		{
			for(int yA = dq.Y - 1; yA <= dq.Y + 1; yA++)
			{
				if(xA == dq.X && yA == dq.Y)
					continue;

				// Neighbours outside the grid are skipped, so edge and corner cells check fewer
				// cells.
				if(xA < 0 || xA >= _cols || yA < 0 || yA >= _rows)
					continue;

				QuestEncounterUI encUI = GetEncounterByXY(xA, yA);
                if(encUI.Encounter.status == Saga.Common.QuestStatus.Processing && encUI.Encounter.EncounterType == EncounterType.Monster)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Blocks every surrounding cell, diagonals included, unless that cell is already Discovered.
	/// </summary>
	public void BlockTangentEncounters(DungeonQuest dq)
	{
		for(int xA = dq.X - 1; xA <= dq.X + 1; xA++)
        {
            for(int yA = dq.Y - 1; yA <= dq.Y + 1; yA++)
            {
                if(xA == dq.X && yA == dq.Y)
                    continue;

                if(xA < 0 || xA >= _cols || yA < 0 || yA >= _rows)
                    continue;

                QuestEncounterUI encUI = GetEncounterByXY(xA, yA);

				if(encUI.bt_cover.State != QuestEncounterCoverButton.Status.Discovered)
					encUI.bt_cover.State = QuestEncounterCoverButton.Status.Blocked;
            }
        }
	}

	/// <summary>
	/// Unlike blocking, this only touches the four orthogonal neighbours; diagonal cells keep their
	/// state.
	/// </summary>
	public void MakeClickableTangentEncounters(DungeonQuest dq)
	{
		for(int xA = dq.X - 1; xA <= dq.X + 1; xA++)
		{
			for(int yA = dq.Y - 1; yA <= dq.Y + 1; yA++)
			{
				if(xA == dq.X && yA == dq.Y)
					continue;

				if(xA < 0 || xA >= _cols || yA < 0 || yA >= _rows)
					continue;

				// só interage ortogonalmente
				if(xA != dq.X && yA != dq.Y)
					continue;

				QuestEncounterUI encUI = GetEncounterByXY(xA, yA);

				if(encUI.bt_cover.State != QuestEncounterCoverButton.Status.Discovered)
					encUI.bt_cover.State = QuestEncounterCoverButton.Status.Clickable;
			}
		}
	}

	/// <summary>
	/// Matches on questId converted to a string; Find returns the type's default when nothing
	/// matches.
	/// </summary>
	public RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResult FindExploreByDungeonQuestID(string id)
    {
		if(isDungeon)
            return infoDungeon.explores.Find(obj => { return obj.questId.ToString().Equals(id); });
		else
			return infoAdventure.explores.Find(obj => { return obj.questId.ToString().Equals(id); });
	}


	/// <summary>
	/// Routes popup buttons to their actions; several cases subscribe a hide handler before hiding,
	/// so the follow-up runs after the popup has closed.
	/// </summary>
	public void ButtonClick(AdventuresButton.Action action)
	{
		switch(action)
		{
		// POP - AMBUSHD
		case AdventuresButton.Action.Fight:
			// Closes the ambush popup and clicks the encounter that triggered it.
			AEPopup.GetPopUpByID("ambush").Hide();
			QuestEncounterCoverButton.current.encUI.Autoclick();
			break;
			// POP - AMBUSHD
		case AdventuresButton.Action.DismissAmbush:
			AEPopup.GetPopUpByID("ambush").Hide();
			break;

			// POP - TREASURE
		case AdventuresButton.Action.DismissTreasure:
			AEPopup.GetPopUpByID("treasure").Hide();
			break;

			// POP - DEFEAT
		case AdventuresButton.Action.DismissDefeat_Leave:
			// After the defeat popup hides, pop_defeat_on_did_hide clicks the fast menu's Leave
			// button.
			AEPopup.GetPopUpByID("defeat").OnDidHide += pop_defeat_on_did_hide;
			AEPopup.GetPopUpByID("defeat").Hide();
			break;

			// POP - EXPLORE
		case AdventuresButton.Action.Explore:
			break;
		case AdventuresButton.Action.DismissExplore:
			AEPopup.GetPopUpByID("explore").Hide();
			break;

			// POP - LEAVE
		case AdventuresButton.Action.DismissLeave:
			AEPopup.GetPopUpByID("leave").Hide();
			break;
		case AdventuresButton.Action.DismissLeave_Leave:
			// The actual leave runs in pop_leave_on_did_hide once the popup has closed.
			AEPopup pop = AEPopup.GetPopUpByID("leave");
			pop.OnDidHide += pop_leave_on_did_hide;
			pop.Hide();
			break;
			
			// POP - TRAP
		case AdventuresButton.Action.DismissTrap:
			Tooltip tt = Tooltip.FindByID("trap");
			if(tt != null)
				tt.Hide();

			AEPopup.GetPopUpByID("trap").Hide();
			break;

			// POP - COMPLETE_QUEST
		case AdventuresButton.Action.DismissCompleteQuest:
			AdventureQuestCompletePopUp.self.Hide();
			break;

			// POP - ALARM_START
		case AdventuresButton.Action.DismissAlarmStart:
			AEPopup.GetPopUpByID("alarm_start").Hide();
			break;

			// POP - ALARM_END
		case AdventuresButton.Action.DismissAlarmEnd:
			AEPopup.GetPopUpByID("alarm_end").Hide();
			break;

			// POP - TELEPORT
		case AdventuresButton.Action.DismissTeleport:
			AdventureTeleportPopup.self.Hide();
			break;
		case AdventuresButton.Action.DoTeleport:
			AdventureTeleportPopup.self.Hide();

            // Gems are deducted locally before the request is sent, and the quest progress is
            // queued in the same batch as the teleport.
            if(AETopMenuGems.self.Gems >= AdventureTeleportPopup.self.Price)
			{
				Teleported = true;

				AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - AdventureTeleportPopup.self.Price, true);
				UpdateQuestProgress(true);

				TeleportAnimHandler.Instance.Show(true);
				// Clears the Show option bit, the same bit UpdateQuestProgress sets when its
				// visible argument is false.
				AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.Show;
				AE.UnifiedRequest.Instance.AppendRequest(RequestMode.Teleport);
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, this.QuestID);
				AE.UnifiedRequest.Instance.Send((data) =>
					{
						AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.Show;

						// Stores the teleport target and removes the started-quest key, so this
						// quest is not resumed when the game next starts.
						UserPrefs.SetStringWithKey(UserPrefsKey.key_dungeon_teleported_id, QuestID);
						UserPrefs.SetStringWithKey(UserPrefsKey.key_dungeon_teleported_tid, infoDungeon.nameId);
						UserPrefs.SetIntWithKey(UserPrefsKey.key_dungeon_teleported_floor, CurrentFloor);
						UserPrefs.SetIntWithKey(UserPrefsKey.key_dungeon_teleported_floor_count, infoDungeon.floorCount);
						UserPrefs.RemoveKey(UserPrefsKey.key_started_quest_id);

						GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "service_portal", AdventureTeleportPopup.self.Price);
						GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_portal", AdventureTeleportPopup.self.Price);

						SceneMap.self.RequestMapData();
						Utils.LoadLevelAsync("Map", false, null);
					});
			}

            else
                AENoFunds.self.Show(AENoFunds.Mode.Gems);

			break;
		case AdventuresButton.Action.OpenTeleportPopup:
			AdventureTeleportPopup.self.ShowWithPrice(infoDungeon.teleportPrice);
			break;

			// POP - DESCEND
		case AdventuresButton.Action.Descend:
			// The progress update, unit state and next-floor request are only queued here;
			// OnComplete exits this scene when the batch finishes.
			AEPopup.GetPopUpByID("descend").Hide();
			UpdateQuestProgress(true);
			SaveUnitsState();

			AE.UnifiedRequest.Instance.AppendRequest(RequestMode.DungeonGoNextFloor);
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
			AE.UnifiedRequest.Instance.OnComplete((data) =>
				{
					this.Exit();
				});
			// Clearing the cached quest data makes the next Enter request fresh floor data instead
			// of reusing this floor.
			AE.PlayerData.LastQuestData = null;

			Chamber.EnterMap();
			LoadingScreen.Instance.Show(LoadingScreen.Mode.Connecting, LoadingScreen.TransitionMode.Fade);
			break;
		case AdventuresButton.Action.DismissDescend:
			AEPopup.GetPopUpByID("descend").Hide();
			break;

			// POP - INVENTORY FULL
		case AdventuresButton.Action.DismissInventoryFull:
			AEPopup.GetPopUpByID("inv_full").Hide();
			break;
		case AdventuresButton.Action.ShowTrapDetails:
			Tooltip tDetails = Tooltip.FindByID("trap");
			if(tDetails != null)
				tDetails.Hide();
			break;
		case AdventuresButton.Action.ShowTrapMain:
			break;

			// POP - FLOOR CLEARED SIMPLE DISMISS
		case AdventuresButton.Action.FloorClearedDismiss:
			AEPopup.GetPopUpByID("floor_cleared").Hide();
			break;

			// POP - QUEST COMPLETE NOT CLEAR, CONFIRM LEAVE
		case AdventuresButton.Action.QuestCompleteNotClear_Leave:
			GoogleAnaliticsComponent.Instance.LogEvent("continue_explore", gaQuestEventCategory, "no", 0L);
			AEPopup.GetPopUpByID("quest_complete_not_clear").Hide();
			FastMenuButton.GetByAction(FastMenuButton.Action.LeaveQuestComplete).PerformClick();
			break;

			// POP - QUEST COMPLETE NOT CLEAR, CONFIRM STAY
		case AdventuresButton.Action.QuestCompleteNotClear_Stay:
			GoogleAnaliticsComponent.Instance.LogEvent("continue_explore", gaQuestEventCategory, "yes", 0L);
			AEPopup.GetPopUpByID("quest_complete_not_clear").Hide();
			break;

            // POP - TRAP IMMUNE DISMISS
        case AdventuresButton.Action.TrapImmuneDismiss:
            AEPopup.GetPopUpByID("trap_immune").Hide();
            break;
		}
	}

	/// <summary>
	/// Only queues requests on UnifiedRequest and never sends them. When no encounter changed since
	/// the last baseline, nothing is queued, not even the stamina request.
	/// </summary>
	public void UpdateQuestProgress(bool visible)
	{
		AE.Utils.print(" ============================>>> UpdateQuestProgress <<<============================ ");

		// Example: an encounter that went from Ready to Complete is included, and untouched
		// encounters are not.
		Dictionary<string, int> finalStats = new Dictionary<string, int>();

		foreach(DungeonQuest dq in Floor.dungeonQuests)
			if(iniStats[dq.Id.ToString()] != (int)dq.status)
				finalStats.Add(dq.Id.ToString(), (int)dq.status);

		if(finalStats.Count != 0)
		{
			AE.Utils.print(" ============================>>> Updating " + finalStats.Count + " encounters!");

			AE.UnifiedRequest.Instance.AppendRequest(RequestMode.UpdateQuest);
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, this.QuestID);
			AE.Utils.print("UpdateQuestProgress , lootItems.Count : " + lootItems.Count);
			// Loot is attached only when there is some; lootItems is not emptied here.
			if(lootItems.Count != 0)
				AE.UnifiedRequest.Instance.AppendInputField(InputParam.LootItems, lootItems);

			EncUpdatedStatusList heeList = new EncUpdatedStatusList();
			foreach(KeyValuePair<string, int> pair in finalStats)
				heeList.Add(new EncUpdatedStatus(pair.Key, pair.Value));

			AE.UnifiedRequest.Instance.AppendInputField(InputParam.EncountersStatus, heeList);
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
			// A false visible argument sets the Show option bit on the shared request.
			if(!visible)
				AE.UnifiedRequest.Instance.Options |= SagaRequest.Options.Show;

			// Moves the baseline to the statuses just sent, so the next call reports only newer
			// changes and AddExperience treats these encounters as already synced.
			foreach(DungeonQuest dq in Floor.dungeonQuests)
				if(iniStats[dq.Id.ToString()] != (int)dq.status)
					iniStats[dq.Id.ToString()] = (int)dq.status;

			AE.PlayerData.AppendRequestStamina();
		}
	}

	/// <summary>
	/// Queues a unit stat and item usage report only when a trap hit the squad or potions were
	/// used.
	/// </summary>
	public void SaveUnitsState()
	{
        AE.Utils.print(" --------------->>> SaveUnitsState " + trapApplied);
		if(trapApplied || SquadUsePotionPopUp.self.usedItems.Count != 0)
		{
			NotifyBattleData n = new NotifyBattleData();
			n.PlayerId = PlayerInfo.sharedInstance.playerId.ToString();
			n.Units = RequestTempleUpdateUnitStats.CreateNotifyBattleUnitDataList(battleSlots);

			ItemRefList itensUsed = new ItemRefList();
			foreach(KeyValuePair<string, int> pair in SquadUsePotionPopUp.self.usedItems)
			{
				itensUsed.Add(new ItemRef(pair.Key, pair.Value));
				GoogleAnaliticsComponent.Instance.LogEvent("consumable_use", "party", pair.Key, pair.Value);
			}

			n.ItemsUsed = itensUsed;
			// Emptied once copied, so the same potions are not reported twice.
			SquadUsePotionPopUp.self.usedItems.Clear();

			AE.UnifiedRequest.Instance.AppendRequest(RequestMode.UseItems);
			AE.UnifiedRequest.Instance.AppendInputField(InputParam.NotifyBattleData, n);
		}
	}

	/// <summary>
	/// The flag makes OnWillSendRequest clean up the quest state before the queued requests go out.
	/// </summary>
	void LeaveQuest()
	{
		_leaveQuest = true;

		AE.UnifiedRequest.Instance.AppendRequest(RequestMode.LeaveQuest);
		AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
	}

	/// <summary>
	/// The OnComplete handler is registered before the request is appended; it records this quest
	/// as the last one finished.
	/// </summary>
	void CompleteQuest()
	{
		GA.EventDesign(EnumClassGAEvent.name(GAEvent.QuestComplete) + "_" + QuestID, PlayerData.StatusBarInfo.level);

		_completeQuest = true;

        AE.UnifiedRequest.Instance.OnComplete((data) =>
                {
                    UserPrefs.SetStringWithKey(UserPrefsKey.key_last_finished_quest_id, QuestID);
                });

		AE.UnifiedRequest.Instance.AppendRequest(RequestMode.CompleteQuest);
		AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
    }

	// LOGIC - ANIMATIONS
	void on_splash()
	{
		// Each full splash flips between the grid and the unit info view; leaving the info view
		// updates the squad so changes made there show up.
		showUnitInfo = !showUnitInfo;
		if(showUnitInfo)
		{
			AETopMenu.OnLeaveSceneDelegated = on_back_pressed;
			AETopMenu.self.SetMode(AETopMenu.Mode.BackMode);
			FastMenu.self.gameObject.SetActive(false);
			top_adv.SetActive(false);
			top_info.SetActive(true);
			encs.SetActive(false);
			squad.SetActive(false);
			AEUnitInfo.self.gameObject.SetActive(true);

			AEUnitInfo.self.SetEquipItems(inventory.items);
			AEUnitInfo.self.SetUnitsInfo(battleSlots, battleSlots.IndexOf(unitInfo));
		}
		else
		{
			AETopMenu.self.SetMode(AETopMenu.Mode.StaminaMode);
			FastMenu.self.gameObject.SetActive(true);
			AEUnitInfo.self.gameObject.SetActive(false);
			top_adv.SetActive(true);
			top_info.SetActive(false);
			encs.SetActive(true);
			squad.SetActive(true);

			UpdateSquadUI();
		}

		SplashOverlay.self.OnSplashFull -= on_splash;
	}

	/// <summary>
	/// Back from unit info runs the same splash, so on_splash flips the view back.
	/// </summary>
	void on_back_pressed()
	{	
		SplashOverlay.self.OnSplashFull += on_splash;
		SplashOverlay.self.Splash(0.5f);
	}

	/// <summary>
	/// The end alarm replaces the countdown label with the floor label.
	/// </summary>
	void alarm_end_on_will_show()
	{
		lb_qtimer.GetComponent<Renderer>().enabled = false;
		lb_quest_floor.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hiding the end alarm also closes a start alarm that may still be open.
	/// </summary>
	void alarm_end_on_will_hide()
	{
		AEPopup.GetPopUpByID("alarm_start").Hide();
	}

	/// <summary>
	/// Leave has three outcomes. Progress on a complete quest syncs and completes it, progress on
	/// an incomplete quest asks for confirmation without finalising, and no progress syncs and
	/// leaves. Teleport opens its popup, and other actions save state before finalising.
	/// </summary>
	void fast_menu_on_leave(FastMenuButton.Action action, AE.voidEmpty finilize)
	{
		if(action == FastMenuButton.Action.Leave)
		{
			// Without a confirmation the menu does not finalise, so the leave popup's handler has
			// to finish the exit.
			if(QuestHasProgress())
			{
				if(QuestComplete)
				{
					UpdateQuestProgress(true);
					SaveUnitsState();
					CompleteQuest();
					finilize();
				}
				else
				{
					AEPopup.GetPopUpByID("leave").Show();
				}
			}
			else
			{
				UpdateQuestProgress(true);
				LeaveQuest();
				finilize();
			}
		}
		else if(action == FastMenuButton.Action.Teleport)
			ButtonClick(AdventuresButton.Action.OpenTeleportPopup);

		else
		{
			// Both paths save unit state; only a quest with progress also sends the status
			// changes.
			if(QuestHasProgress())
			{
				UpdateQuestProgress(true);
				SaveUnitsState();
			}
			else
				SaveUnitsState();

			finilize();
		}
	}

	/// <summary>
	/// Runs once per claim: it unsubscribes, then adds the reward experience.
	/// </summary>
	void pop_quest_complete_on_did_hide()
	{
		AdventureQuestCompletePopUp.self.pop.OnDidHide -= pop_quest_complete_on_did_hide;

		// Without a level up, the not-clear check runs after 0.25 seconds; with one,
		// level_up_anim_complete triggers it later.
		if(!AddExperience(dataRewards.earnedExp))
			Invoke("quest_complete_not_clear", 0.25f);
	}

	// quest not complete becouse of unexplored encounters
	void quest_complete_not_clear()
	{
		// A cleared floor goes to the key claim. Otherwise the popup offering to keep exploring
		// opens once per quest id, recorded in UserPrefs.
		if(FloorCleared)
			CheckKeyAndClaim();

		else if(!UserPrefs.GetStringByKey(UserPrefsKey.key_adv_quest_complete_not_clear_pop).Equals(QuestID))
		{
			// The title string id ends in 2 for dungeons and 1 for adventures.
			UserPrefs.SetStringWithKey(UserPrefsKey.key_adv_quest_complete_not_clear_pop, QuestID);
			lb_qst_complete_not_clear_ttl.text = LocalLang.findTextWithStringId("adv_pop_complete_not_clear_lb_title" + (isDungeon ? 2 : 1));
			AE.Utils.SetSplitSprite(icon_key_qst_complete_not_clear, GetReceiveKeyIcon());
			AEPopup.GetPopUpByID("quest_complete_not_clear").Show();
		}
	}

	/// <summary>
	/// Queues the sync, leave and unit state requests, then loads the Map scene.
	/// </summary>
	void pop_leave_on_did_hide()
	{
		UpdateQuestProgress(true);
		LeaveQuest();
		SaveUnitsState();
		AE.Utils.LoadLevelAsync("Map", true, null);
		AEPopup.GetPopUpByID("leave").OnDidHide -= pop_leave_on_did_hide;
	}

	void scrollAnimController_OnHide()
	{
		AEPopup.GetPopUpByID("received_unit").Show();
	}

	/// <summary>
	/// Position in dataRewards.unitInfo of the unit currently being shown.
	/// </summary>
	int indexChar;
	/// <summary>
	/// Registers the shown unit as new and shows the next one; after the last unit it unsubscribes
	/// and opens the completion popup.
	/// </summary>
	void pop_received_unit_on_did_hide()
	{
		NewSeekerManager.Instance.AddSeekerIDs(dataRewards.unitInfo[indexChar].UnitID);

		FastMenu.self.Refresh();

		indexChar++;
		if(indexChar < dataRewards.unitInfo.Count)
			CharAnim.ShowUnit(dataRewards.unitInfo[indexChar].Skin, true, ReceiveCharAnim.HideMode.DismissToCamp);

		else
		{
			CharAnim.delOnComplete -= pop_received_unit_on_did_hide;
			NewUnitReceivedTooltip();

            AdventureQuestCompletePopUp.self.Show(dataRewards);
		}
	}

	void pop_defeat_on_did_hide()
	{
		FastMenuButton.GetByAction(FastMenuButton.Action.Leave).PerformClick();
		AEPopup.GetPopUpByID("defeat").OnDidHide -= pop_defeat_on_did_hide;
	}

	/// <summary>
	/// Runs before every request is sent, but only acts after LeaveQuest or CompleteQuest.
	/// </summary>
	void OnWillSendRequest()
	{
		if(_leaveQuest || _completeQuest)
		{
			// Replaces the key-claim record with a fresh GUID, so the "QuestID_floor" check lets a
			// later run of the same quest claim its key again.
			UserPrefs.SetStringWithKey(UserPrefsKey.key_last_did_receieve_key_for_quest, System.Guid.NewGuid().ToString());

			if(_leaveQuest)
				GoogleAnaliticsComponent.Instance.LogEvent(gaQuestEventCategory, "quit", !isDungeon && infoAdventure.Type == QuestType.Random ? PlayerData.HighestUnitLevel().ToString() : QuestID, 0L);
			
			if(_completeQuest)
				SceneMap.self.MarkQuestComplete(QuestID);
			
			UserPrefs.RemoveKey(UserPrefsKey.key_started_quest_id);
			SceneMap.self.RequestMapData();
		}
	}

	/// <summary>
	/// Callback from the top menu, called after init_encounters has queued its rewards or key
	/// check.
	/// </summary>
	AE.voidEmpty finilizeRequestData;
	/// <summary>
	/// Reuses PlayerData.LastQuestData when its quest id matches the started quest, and adds
	/// EnterQuest otherwise. The player and quest fields are appended in both cases.
	/// </summary>
	private void requestTopMenuData(AE.voidEmpty finilize)
	{
		finilizeRequestData = finilize;

		bool hasQuestData = false;
		if(PlayerData.LastQuestData != null)
		{
			if(isDungeon && PlayerData.LastQuestData.DungeonInfo.questId.Equals(QuestID) ||
				!isDungeon && PlayerData.LastQuestData.AdventureInfo.questId.Equals(QuestID))
            {
				hasQuestData = true;
            }
		}

		if(!hasQuestData)
			AE.UnifiedRequest.Instance.AppendRequest(RequestMode.EnterQuest);

		AE.UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
		AE.UnifiedRequest.Instance.AppendInputField(InputParam.QuestID, QuestID);
		AE.UnifiedRequest.Instance.Send((data) =>
			{
				// enters game
				AETopMenu.self.UpdateStatusBar();
				inventory = PlayerData.Inventory;
				party = PlayerData.Squad;

				if(!hasQuestData)
					PlayerData.LastQuestData = UnifiedRequest.Data.EnterQuestInfo;

				// Order matters: on_quest_receive sets the quest info and grid size that
				// on_squad_receive and init_encounters use.
				base.Enter();
				
				on_quest_receive(hasQuestData ? PlayerData.LastQuestData : UnifiedRequest.Data.EnterQuestInfo);
				on_squad_receive();

				init_encounters();

				// Analytics fields are set after init_encounters.
				gaQuestEventCategory = isDungeon ? "quest_dungeon" : infoAdventure.Type == Saga.Common.QuestType.Campaign ? "quest_campaign" : "quest_adventure";
				gaQuestID = QuestID;
				gaQuestFloorID = "level_" + Floor.Id;
				gaMonsterLevel = !isDungeon && infoAdventure.Type == QuestType.Random ? PlayerData.HighestUnitLevel() : 0;
				GoogleAnaliticsComponent.Instance.LogEvent(gaQuestEventCategory, "enter", !isDungeon && infoAdventure.Type == Saga.Common.QuestType.Random ? PlayerData.HighestUnitLevel().ToString() : QuestID, 0L);

				// Example: squad character IDs a, b and c are logged as "a_b_c".
				System.Text.StringBuilder squadIDList = new System.Text.StringBuilder();
				for(int i = 0; i < party.units.Count; i++)
				{
					squadIDList.Append(party.units[i].CharacterID);

					if(i < party.units.Count - 1)
						squadIDList.Append('_');
				}
				GoogleAnaliticsComponent.Instance.LogEvent("squad", squadIDList.ToString());

				// On a non-last dungeon floor that already has a mandatory quest complete, the
				// floor's experience is taken out of the top menu info before the level panel
				// refresh.
				if(DungeonStairsJustOpened)
				{
                    AETopMenu.self.Info.RemoveExperience(infoDungeon.floorExperience);
					AETopMenu.self.UpdateStatusBar();
				}

				RefreshLevelPanel(false);
    
				// During tutorial step State_02_00, double and long clicks on squad units and
				// three top menu buttons are turned off.
				bool inTutorialState02 = TutorialManager.Instance.CurrentStep == TutorialStep.State_02_00;
				for(int i = 0; i < AdventureSquadUnit.items.Count; i++)
				{
					AdventureSquadUnit.items[i].bt_menu.allowDoubleClick = !inTutorialState02;
					AdventureSquadUnit.items[i].bt_menu.allowLongClick = !inTutorialState02;
				}

				AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupPlayerInfo).Active = !inTutorialState02;
				AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupPremiumCurrency).Active = !inTutorialState02;
				AETopMenuButton.FindByAction(AETopMenuButton.Action.ShowPopupStaminaRefill).Active = !inTutorialState02;

				// Tutorial steps State_02_00, State_07_00 and State_09_00 run after a 0.25 second
				// delay.
				if(!isDungeon && !TutorialManager.Instance.TutorialComplete)
				{
					TutorialManager.Instance.CheckForAutoSkip();

					if(TutorialManager.Instance.CurrentStep == TutorialStep.State_02_00 ||
						TutorialManager.Instance.CurrentStep == TutorialStep.State_07_00 ||
						TutorialManager.Instance.CurrentStep == TutorialStep.State_09_00)
						TweenEngine.Instance.InvokeDelayed(() => { TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
							return false;
						}, 0.25f);
				}

				if(QuestID.Equals("tut_adv_03") && !UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_adv_uinfo))
				{
					UserPrefs.SetBoolWithKey(UserPrefsKey.key_tooltip_adv_uinfo, true);
					TutorialBehaviour.self.ShowAdventureUnitInfoToolTip();
				}

				// The delegate returns true while the teleport animation still plays, and false
				// after it has hidden it.
				if(TeleportAnimHandler.IsInstantiated)
					TweenEngine.Instance.InvokeDelayed(() =>
						{
							if(TeleportAnimHandler.Instance.IsPlaying)
								return true;

							TeleportAnimHandler.Instance.Hide();
							return false;
						}, 0.1f, 0.1f);
			});
	}

	/// <summary>
	/// Returns true when experience reached exp_max and the level went up. Example: exp_max 100 and
	/// experience 130 give exp_dif 30, so experience becomes 30 below the level cap or 0 at the
	/// cap.
	/// </summary>
	bool RefreshLevelPanel(bool animated)
	{
		// Stores a short bar-fill time for animated refreshes and a near-instant one otherwise.
		expAnimTime = animated ? 0.2f : 0.01f;
		PlayerLevel currentLevel = AETopMenu.self.Info.GetCurrentLevelData();

		if(currentLevel == null)
			return false;

        int exp_min = (int)currentLevel.exp_min;
        int exp_max = (int)currentLevel.exp_max;

        if(AETopMenu.self.Info.experienceCurrent >= exp_max)
        {
			int exp_dif = (AETopMenu.self.Info.experienceCurrent - exp_max);
			// The subtraction is then overwritten by the next assignment, which sets the result on
			// its own.
			AETopMenu.self.Info.experienceCurrent -= exp_dif;
			AETopMenu.self.Info.experienceCurrent = (AETopMenu.self.Info.level < AETopMenu.self.Info.level_max) ? exp_dif : 0;
			// At the level cap the bar updates and no level up happens.
			if(AETopMenu.self.Info.level >= AETopMenu.self.Info.level_max)
			{
				AETopMenuLevel.self.UpdateData();
				return false;
			}

			GoogleAnaliticsComponent.Instance.LogEvent("levelup", "player", "level_" + (AETopMenu.self.Info.level + 1), 0);

            if(UserPrefs.GetIntByKey(UserPrefsKey.key_gems_purchase_count) == 0)
            {
                GoogleAnaliticsComponent.Instance.LogEvent("stats_gems_owned", "level_" + (AETopMenu.self.Info.level + 1), AE.Utils.GemsBucket(AETopMenuGems.self.Gems), 0);
            }

            UserPrefs.SetBoolWithKey(UserPrefsKey.key_did_purchase_gems_this_level, false);

            AETopMenu.self.Info.level ++;
			AETopMenu.self.UpdateStatusBarStamina(StaminaManager.Instance.Stamina);
			AETopMenuLevel.self.UpdateData();
			// After the increment the check runs again, so leftover experience is tested against
			// the current level data again.
			RefreshLevelPanel(true);

			// Plays the level-up animation; when it ends, the player popup and rank checks
			// continue the chain.
			LevelUpAnimHandler.Instance.Play(AETopMenu.self.Info.level, level_up_anim_complete);

			return true;
		}
		else
		{
			AETopMenuLevel.self.UpdateData();
			return false;
		}
	}

	/// <summary>
	/// Counts down while timerStarted is positive. On expiry it resets timerStarted to -1, so the
	/// end alarm and its log fire once.
	/// </summary>
	void update_timer()
	{
		if(timerStarted > 0)
		{
			long current = Utils.Miliseconds;
			long timerEnd = timerStarted + timerLength;
			if(timerEnd < current)
			{
				timerStarted = -1;

				UserPrefs.SetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended, true);
				AEPopup.GetPopUpByID("alarm_end").Show();
				GoogleAnaliticsComponent.Instance.LogEvent("dungeon_timer", "elapsed", QuestID, 0);
			}
			else
			{
				// Example: 3725000 remaining gives 3725 seconds, which is 1 hour, then 2 minutes,
				// then 5 seconds, shown as "01:02:05".
				int time = (int)(0.001f * (timerEnd - current));
				int hourLeft = Mathf.FloorToInt(time / 3600f);
				time -= hourLeft * 3600;
				int minutesLeft = Mathf.FloorToInt(time / 60);
				time -= minutesLeft * 60;
				int secondsLeft = time;

				// Each part is padded to two digits, and the separators are white colons in
				// TextMeshPro rich text.
				string timer = string.Format("{0}{3}{1}{3}{2}", hourLeft < 10 ? "0" + hourLeft : hourLeft.ToString(), minutesLeft < 10 ? "0" + minutesLeft : minutesLeft.ToString(), secondsLeft < 10 ? "0" + secondsLeft : secondsLeft.ToString(), "<#ffffff>:</color>");
				if(lb_qtimer.gameObject.activeInHierarchy)
					lb_qtimer.text = timer;
				if(lb_qpoptimer.gameObject.activeInHierarchy)
					lb_qpoptimer.text = timer;
			}
		}
	}

	/// <summary>
	/// After the level-up popup, a changed rank plays its animation first; otherwise a completed
	/// quest goes to the not-clear check.
	/// </summary>
	void level_up_anim_complete()
	{
		PlayerLevelUpPopup.self.Show(() =>
            {
                if(Ranking.RankChanged())
                {
                    Ranking.UpdateRank();
                    RankUpAnimHandler.Instance.del_OnFinished = rank_up_anim_complete;
                    RankUpAnimHandler.Instance.Show(Ranking.CurrentRank);
                }
                else if(QuestComplete)
                    quest_complete_not_clear();
            });
	}

	/// <summary>
	/// Refreshes the status bar after the rank animation, then continues the completed-quest flow.
	/// </summary>
	void rank_up_anim_complete()
	{
		AETopMenu.self.UpdateStatusBar();

        if(QuestComplete)
            quest_complete_not_clear();
	}

	/// <summary>
	/// Stores the dungeon or adventure info, then sets the icon, labels, music, grid size and
	/// background size.
	/// </summary>
	void on_quest_receive(AE.EnterQuestData data)
	{
		if(isDungeon)
		{
			quest_icon.SetSprite("a162");
			lb_quest_dificulty.gameObject.SetActive(false);

			infoDungeon = data.DungeonInfo;
			// Shows the floor as one-based: currentFloor 0 of 3 reads "1/3".
			lb_quest_floor.text = (infoDungeon.currentFloor + 1) + "/" + infoDungeon.floorCount;

			// The last floor plays a different track from the other floors.
			AESoundManager.Instance.PlayMusic(LastFloor ? 13 : 7);
		}
		else
		{
			infoAdventure = data.AdventureInfo;

			if(infoAdventure.Type == QuestType.Campaign)
			{
				quest_icon.SetSprite("a161");
				lb_quest_dificulty.gameObject.SetActive(true);
				lb_quest_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + infoAdventure.monsterLevel;

				// Campaign quests pick one of two tracks with equal chance; other adventures pick
				// one of three.
				AESoundManager.Instance.PlayMusic(Random.value > 0.5f ? 8 : 10);
			}
			else
			{
				int[] advMusics = {9, 11, 12};
				AESoundManager.Instance.PlayMusic(advMusics[Random.Range(0, advMusics.Length)]);

				lb_quest_dificulty.gameObject.SetActive(true);
				switch(infoAdventure.Difficulty)
				{
				case QuestDifficulty.Easy:
					quest_icon.SetSprite("a158");
					lb_quest_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + infoAdventure.monsterLevel;
					break;
				case QuestDifficulty.Hard:
					quest_icon.SetSprite("a160");
					lb_quest_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + infoAdventure.monsterLevel;
					break;
				case QuestDifficulty.Wild:
					quest_icon.SetSprite("a159");
					lb_quest_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + infoAdventure.monsterLevel;
					break;
                default:
                    lb_quest_dificulty.text = infoAdventure.Difficulty.ToString();
                    break;
				}
			}
		}

		// init_encounters and the neighbour methods use these bounds.
		_rows = Floor.height;
		_cols = Floor.width;

		lb_qtitle.text = LocalLang.findTextWithStringId(isDungeon ? infoDungeon.nameId : infoAdventure.name);

		float gridCellSize = 107.0f;
		
		// Example: a 3 by 4 floor gives bg1 341 by 448 and bg2 351 by 458.
		enc_bg1.dimensions = new Vector2(Floor.width * gridCellSize, Floor.height * gridCellSize) + Vector2.one * 20;
		enc_bg2.dimensions = new Vector2(Floor.width * gridCellSize, Floor.height * gridCellSize) + Vector2.one * 30;
	}

	void on_squad_receive()
	{
        // 4. Encontrar equipamentos do time e ver os upgrade
        AE.Utils.SetUnitsEquipment(party.units, inventory.items);
        
        // Stats are calculated after equipment is attached, then UpdateSquadUI merges and
        // calculates them again.
        battleSlots = BattleHandlerGenerator.self.BattleCalc.calcStats(party.units, party.Actions);
		UpdateSquadUI();
	}

	/// <summary>
	/// The first button depends on QuestComplete, and only dungeons get the Teleport button.
	/// </summary>
	void fast_menu_refresh()
	{
		if(isDungeon)
            FastMenu.self.SetButtons(QuestComplete ? FastMenuButton.Action.LeaveQuestComplete : FastMenuButton.Action.LeaveQuestNotComplete, 
				FastMenuButton.Action.Squad, 
				FastMenuButton.Action.Inventory,
				FastMenuButton.Action.Teleport, 
				FastMenuButton.Action.Settings);
		else
            FastMenu.self.SetButtons(QuestComplete ? FastMenuButton.Action.LeaveQuestComplete : FastMenuButton.Action.LeaveQuestNotComplete, 
				FastMenuButton.Action.Squad,
				FastMenuButton.Action.Inventory,
				FastMenuButton.Action.Settings);
	}
}
