/*
 * Runs the world-map scene. Enter waits for the top menu data and one combined server request,
 * copies map info, chapters and revive data from PlayerData, then either runs a tutorial step or
 * restores the chapter view from UserPrefs. The view is either zoomed into the last chapter or
 * zoomed out. Chapter quest lists are cached per chapter ID in questsByChapter and fetched on
 * demand. OnButtonClick routes UI actions to popups, scene loads and server requests. Starting a
 * quest or dungeon stores its ID under key_started_quest_id before the Adventures scene loads. The
 * coroutines play pending animations, unlock popups and chapter status changes in a fixed order.
 */
using UnityEngine;
using System.Collections.Generic;
using AE;

public class SceneMap : Chamber
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is only non-null while a map scene exists.
	/// </summary>
	public static SceneMap self;

	public AECameraScroll scrollCam;
	/// <summary>
	/// Assigned together with dataChapters inside the Enter response callback, so both stay unset
	/// until that response arrives.
	/// </summary>
	public RequestMapInfo.RequestMapInfoResult dataMapInfo { get; private set; }
	public MapChaptersResponse dataChapters { get; private set; }
	/// <summary>
	/// Starts as an empty response so the coroutines can read SquadUnitsWereDamaged before Enter
	/// replaces it with PlayerData.Revive.
	/// </summary>
	private ReviveResponse dataRevive = new ReviveResponse();

	public TMPro.TextMeshPro lb_teleport_break_desc;
	public Color c_dung_name;

	public MapChapterQuestControl chaptersControl;
	/// <summary>
	/// True only when a last-zoomed chapter is stored, that chapter has quests, and not all of them
	/// are complete. With 3 of 5 done it zooms in; with 5 of 5 or 0 of 0 it does not.
	/// </summary>
	private bool ZoomInChapter
	{
		get
		{
			bool zoomIn = false;
			if(UserPrefs.HasKey(UserPrefsKey.key_last_chapter_zoomed))
			{
				string lc = UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed);
				ChapterInfo ci = dataChapters.chapters.Find((ChapterInfo obj) => { return obj.chapterID.Equals(lc); });
				zoomIn = ci.questsTotal != 0 && ci.questsComplete != ci.questsTotal;
			}
			return zoomIn;
		}
	}
	/// <summary>
	/// Per-chapter quest cache filled by GetQuestsForChapter and edited in place by
	/// MarkQuestComplete. Enter drops the last zoomed chapter's entry when it zooms out, so that
	/// chapter is fetched again next time.
	/// </summary>
	private Dictionary<string, EncounterInfoList> questsByChapter = new Dictionary<string, EncounterInfoList>();
	/// <summary>
	/// Rows of quest ID and scene name read by CheckAndShowUnlocks. The row index matters for the
	/// ShopUnits rows: 4, 6 and 8 pick different mercenary tiers, so reordering rows changes which
	/// unlock fires.
	/// </summary>
	private string[,] questIDSceneID = new string[,]
	{
		{"t01_tutor_02", "Blacksmith"},
		{"reg_01_qst_main", "Lottery"},
		{"reg_02_qst_1", "Temple"},
		{"reg_02_qst_2", "Training"},
		{"reg_02_qst_main", "ShopUnits"},
		{"reg_03_qst_1", "Vault"},
		{"reg_08_qst_1", "ShopUnits"},
		{"t01_camp_151", "Heroes"},
		{"reg_15_qst_01", "ShopUnits"},
	};

	public MapLastQuestPopup lastCampainPop;

	public AE.TweenRotate mealRotor;
	public MapShipHandler ship;
	public MapButton bt_quests_to_chapters;
	public ReceiveSquadAnim squadAnimSample;
	public Camera UICamera;

	public tk2dSlicedSprite bg_top;

	protected override void Awake()
	{
		base.Awake();
		self = this;
		// Orthographic size is half the view height in world units, so aspect × size × 2 is the
		// view width. At 1920x1080 with size 5 that is about 17.78 world units, which is then
		// scaled by R.unitToPixelCoef; the height is kept.
		bg_top.dimensions = new Vector2((float)Screen.width / (float)Screen.height * UICamera.orthographicSize * 2f * R.unitToPixelCoef, bg_top.dimensions.y);
	}
	protected override void OnDestroy() 
	{
		base.OnDestroy();
		self = null;
	}

	private bool chaptersStatusChecked;

	protected override void Enter()
	{
		chaptersStatusChecked = false;
		bt_quests_to_chapters.gameObject.SetActive(false);
		// Exit removes this handler, so entering the scene repeatedly does not stack duplicate
		// Refresh calls.
		MapCityPopup.self.pop.OnDidHide += FastMenu.self.Refresh;

		AE.PlayerData.LastQuestData = null;

		// The steps are nested: the top menu request supplies finilize, and the map data is read
		// only inside the second request's callback. As a result, base.Enter and the zoom restore
		// always see data from the fresh response.
		AETopMenu.self.RequestData(
			(AE.voidEmpty finilize) => 
			{
				dataRevive = AE.PlayerData.Revive;

				AE.UnifiedRequest.Instance.Send((AE.DBOutput data) =>
				{
					dataMapInfo = AE.PlayerData.MapInfo;
					dataChapters = AE.PlayerData.MapChapters;

					dataRevive = AE.PlayerData.Revive;

					base.Enter();
					finilize();

					// Tutorial steps 06_00 and 06_04 take over the scene and skip the zoom
					// restore; 06_04 also shows the ship.
					if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_00)
						TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
					else if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_04)
					{
						TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);

						ship.ShowShip();
					}
					else
					{
						if(ZoomInChapter) StartCoroutine(coShowZoomedChapterQuests());
						else
						{
							// When not zooming in, the cached quests for the last zoomed chapter
							// are discarded so they are fetched again on the next zoom.
							questsByChapter.Remove(UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed));
							chaptersControl.ZoomOut(true);
						}

						ship.ShowShip();
					}
					AE.PlayerData.ReviveUnits();
				});
			});
	}
	protected override void Exit()
	{
		base.Exit();
		MapCityPopup.self.pop.OnDidHide -= FastMenu.self.Refresh;
		// Stores the scroll camera's world position as a string under key_map_scrollcam_last_pos.
		UserPrefs.SetStringWithKey(UserPrefsKey.key_map_scrollcam_last_pos, AE.Mathg.Vector3ToString(scrollCam.transform.parent.TransformPoint(scrollCam.transform.localPosition)));
	}

	#region public methods
	public void MarkQuestComplete(string questID)
	{
		// The chapter comes from the last-zoomed key, not from the quest. If that chapter's quests
		// are not cached, nothing is changed.
		string chapterID = UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed);
		
		AE.Utils.printFormat("chapter[{0}], questid[{1}]", chapterID, questID);

		if(questsByChapter.ContainsKey(chapterID))
		{
			// Matches by the string form of QuestID, since questID arrives as a string.
			EncounterInfo e = questsByChapter[chapterID].Find((EncounterInfo obj) => { return obj.QuestID.ToString().Equals(questID); });
			e.Status = Saga.Common.QuestStatus.COMPLETED;
		}
	}

	/// <summary>
	/// Only queues the requests on the shared UnifiedRequest; they go out with whichever Send
	/// follows.
	/// </summary>
	public void RequestMapData()
	{
		AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.ReviveUnits);
		AE.PlayerData.AppendRequestMapData();
	}
	#endregion

	#region constants
	private bool unicornGot;
	#endregion

	#region receive response and show
	public delegate void voidQuests(EncounterInfoList quests);
	#endregion

	#region buttonActions
	/// <summary>
	/// Each action is handled by one branch of an if chain; actions with no branch do nothing.
	/// </summary>
	public void OnButtonClick(MapButton.Action action)
	{
		if(action == MapButton.Action.CloseQuestInfo)
		{
			AEPopup.GetPopUpByID("quest_info").Hide();
		}
		else if(action == MapButton.Action.City)
		{
			AE.Utils.LoadLevelAsync("City");
		}
		else if(action == MapButton.Action.Inventory)
		{
			AE.Utils.LoadLevelAsync("Inventory");
		}
		else if(action == MapButton.Action.Squad)
		{
			AE.Utils.LoadLevelAsync("Squad");
		}
		else if(action == MapButton.Action.Waypoint)
		{
			AE.Utils.LoadLevelAsync("Dungeon");
		}
		else if(action == MapButton.Action.GoQuest)
		{
			// Subscribing before Hide makes on_go_quest run only after the popup finishes hiding;
			// the handler removes itself.
			AEPopup.GetPopUpByID("quest_info").OnDidHide += on_go_quest;
			AEPopup.GetPopUpByID("quest_info").Hide();
		}
		else if(action == MapButton.Action.DungeonClose)
		{
			AEPopup.GetPopUpByID("dungeon_info").Hide();
		}
		else if(action == MapButton.Action.DungeonGo)
		{
			AEPopup.GetPopUpByID("dungeon_info").OnDidHide += on_go_dungeon;
			AEPopup.GetPopUpByID("dungeon_info").Hide();
		}
		else if(action == MapButton.Action.TeleportBreakCancel)
		{
			AEPopup.GetPopUpByID("teleport_break").Hide();
		}
		else if(action == MapButton.Action.TeleportBreakOk)
		{
			AEPopup.GetPopUpByID("teleport_break").Hide();
			// Sends LeaveQuest for the teleported dungeon. On response it clears the teleport key
			// and timer flag, then reruns DungeonGo, so on_go_dungeon finds no teleport key and
			// skips the teleport animation.
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.LeaveQuest);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.QuestID, UserPrefs.GetStringByKey(UserPrefsKey.key_dungeon_teleported_id));
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) =>
			{
				UserPrefs.RemoveKey(UserPrefsKey.key_dungeon_teleported_id);
				UserPrefs.SetBoolWithKey(UserPrefsKey.key_dungeon_timer_ended, false);
				OnButtonClick(MapButton.Action.DungeonGo);
			});
		}
		else if(action == MapButton.Action.LastCampainDismiss)
		{
			lastCampainPop.Hide();
		}
		else if(action == MapButton.Action.GoLottery)
		{
			AE.Utils.LoadLevelAsync("Lottery");
		}
		else if(action == MapButton.Action.MealRotorSpeed)
		{
			Vector3 v = mealRotor.eulerSpeed;
			// Negating z reverses the rotor's spin direction on each press.
			v.z = -v.z;
			mealRotor.eulerSpeed = v;
		}
		else if(action == MapButton.Action.QuestsToChapters)
		{
			// Removing both zoom keys makes ZoomInChapter false on the next Enter, so the map
			// opens zoomed out.
			UserPrefs.RemoveKey(UserPrefsKey.key_last_chapter_zoomed);
			UserPrefs.RemoveKey(UserPrefsKey.key_last_chapter_zoomed_pos);
			chaptersControl.ZoomOut();
			if(TutorialManager.Instance.CurrentStep == TutorialStep.State_06_06)
			{
				AE.TweenEngine.Instance.InvokeDelayed(() =>
				{
					TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.SkipToStep(TutorialStep.State_06_05));
					return false;
				}, 0.2f);
			}
		}
		else if (action == MapButton.Action.MapQuestPotions)
		{
			if (MapQuestInfoPopUp.self.pop.Visible)
			{
				MapQuestInfoPopUp.self.pop.Hide();
			}
			if (MapDungeonInfoPopUp.self.pop.Visible)
			{
				MapDungeonInfoPopUp.self.pop.Hide();
			}
			// Static flag read by the Shop scene after it loads.
			SceneShop.showConsumablesFirst = true;
			AE.Utils.LoadLevelAsync("Shop");
		}
		else if (action == MapButton.Action.MapQuestTemple)
		{
			if (MapQuestInfoPopUp.self.pop.Visible)
			{
				MapQuestInfoPopUp.self.pop.Hide();
			}
			if (MapDungeonInfoPopUp.self.pop.Visible)
			{
				MapDungeonInfoPopUp.self.pop.Hide();
			}
			AE.Utils.LoadLevelAsync("Temple");
		}
		else if (action == MapButton.Action.MapGoblinChestPopDismiss)
		{
			AEPopup.GetPopUpByID("goblin_chest").Hide();
		}
		else if (action == MapButton.Action.MapQuestDoubleRewardVideoNo)
		{
			AEPopup.GetPopUpByID("quest_double_rewards").Hide();
			SentQuestDataAndEnter();
		}
		else if (action == MapButton.Action.MapQuestDoubleRewardVideoYes)
		{
			AEPopup.GetPopUpByID("quest_double_rewards").Hide();
			AdsManager.Instance.ShowAd((bool b) =>
			{
				if (b)
				{
					// Only a watched ad adds the reward-video field and timer request, which
					// travel with the next Send; the quest starts whether or not the ad succeeded.
					AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.RewardingVideoParam, (object)1);
					AE.PlayerData.AppendRequestRewardVideoTimers();
				}
				SentQuestDataAndEnter();
			}, RewardingVideoType.QuestDoubleReward);

		}
		else if (action == MapButton.Action.MapQuestDoubleRewardVideoTimer)
		{
			MapQuestInfoPopUp.self.tooltip_doubleRewards.Show(Tooltip.Mode.Info);
		}
	}

	private void SentQuestDataAndEnter()
	{
		// The Adventures scene reads the quest to start from this key, so it must be written
		// before the load.
		UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, MapQuestInfoPopUp.self.quest.QuestID.ToString());
		AE.Utils.LoadLevelAsync("Adventures");
	}

	public void GetQuestsForChapter(string cid, voidQuests callback)
	{
		// A cached chapter answers synchronously; otherwise the callback runs later, in the
		// response handler.
		if(questsByChapter.ContainsKey(cid))
		{
			callback(questsByChapter[cid]);
		}
		else
		{
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.ChapterQuests);
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.ChapterID, cid);
			// Clears the PauseScenePopup bit in the request options before this Send.
			AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.PauseScenePopup;
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => 
			{
				questsByChapter.Add(cid, data.ChapterQuests.Quests);
				callback(questsByChapter[cid]);
			});
		}
	}

	public void ShowChapters()
	{
		StartCoroutine(coShowMapChapters());
	}

	void on_go_quest()
	{
		var rewVideoData = AE.PlayerData.RewardingVideoList.Find(obj => obj.type == RewardingVideoType.QuestDoubleReward);

		AEPopup.GetPopUpByID("quest_info").OnDidHide -= on_go_quest;

		// The double-reward offer appears only for quests whose ID lacks "main", and only when
		// both the ad system and the QuestDoubleReward video entry are ready; otherwise the quest
		// starts at once.
		if (!MapQuestInfoPopUp.self.quest.QuestID.ToString().Contains("main") && AdsManager.Instance.IsReady && rewVideoData.IsReady)
		{
			AEPopup.GetPopUpByID("quest_double_rewards").Show();
		}
		else
		{
			SentQuestDataAndEnter();
		}
	}

	void on_go_dungeon()
	{
		// A stored teleport ID means the player is entering a teleported dungeon, so the teleport
		// animation plays over the scene load.
		if(UserPrefs.HasKey(UserPrefsKey.key_dungeon_teleported_id))
		{
			AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.PauseScenePopup;
			TeleportAnimHandler.Instance.Show(false);
		}

		UserPrefs.SetStringWithKey(UserPrefsKey.key_started_quest_id, MapDungeonInfoPopUp.self.QuestID.ToString());
		AE.Utils.LoadLevelAsync("Adventures");
		AEPopup.GetPopUpByID("dungeon_info").OnDidHide -= on_go_dungeon;
	}

	public void HealOnMap()
	{
		TemplePopupEffectApplied.self.Show(LocalLang.findTextWithStringId("txt_heal_done_top_nam")
			, LocalLang.findTextWithStringId("txt_heal_done_nam")
			, LocalLang.findTextWithStringId("txt_heal_done_desc")
			, "a163");
	}

	void on_temple_effect_applied()
	{
		// Removes itself so the chapters are shown once per subscription.
		TemplePopupEffectApplied.self.Popup.OnDidHide -= on_temple_effect_applied;
		ShowChapters();
	}
	#endregion

	/// <summary>
	/// Sets the flag that the unicorn wait loop in coShowChaptersStatusChange polls.
	/// </summary>
	void OnUnicornAnimated()
	{
		SceneAdventures.self.CharAnim.delOnComplete -= OnUnicornAnimated;
		unicornGot = true;
	}

	/// <summary>
	/// Waits for any teleport animation (checked every 0.1 s) and any heal animation (0.5 s). It
	/// then registers every server chapter with MapChaptersManager as INACTIVE through
	/// AddChapterUnique, builds the chapter buttons, and hands off to the status-change sequence.
	/// </summary>
	System.Collections.IEnumerator coShowMapChapters()
	{
		AE.Utils.print(" >>>>>>>>>>> SceneMap.coShowMapChapters");
		if(TeleportAnimHandler.IsInstantiated)
		{
			while(TeleportAnimHandler.Instance.IsPlaying) yield return new WaitForSeconds(0.1f);
			TeleportAnimHandler.Instance.Hide();
		}

		if(dataRevive.SquadUnitsWereDamaged)
		{
			// The flag is cleared before the animation, so the heal animation plays once per
			// revive response.
			dataRevive.SquadUnitsWereDamaged = false;
			FastMenu.self.ShowHealUnitsAnim();
			yield return new WaitForSeconds(0.5f);
		}

		AE.Utils.printFormat("Chapters before use : {0}", MapChaptersManager.Instance.Data);
		for(int i = 0; i < dataChapters.chapters.Count; ++i)
			MapChaptersManager.Instance.AddChapterUnique(new MapChapter(dataChapters.chapters[i].chapterID, Saga.Common.QuestStatus.INACTIVE));
		
		chaptersControl.InitChapters(dataChapters);
		StartCoroutine(coShowChaptersStatusChange());
	}

	System.Collections.IEnumerator coShowZoomedChapterQuests()
	{
		AE.Utils.print(" >>>>>>>>>>> SceneMap.coShowZoomedChapterQuests");
		// Jumps to the saved zoom position first so the later waits happen over the zoomed
		// chapter; the animated ZoomIn runs at the end.
		chaptersControl.MakeZoomedAt(UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed_pos).Vector3FromString());

		if(TeleportAnimHandler.IsInstantiated)
		{
			while(TeleportAnimHandler.Instance.IsPlaying) yield return new WaitForSeconds(0.1f);
			TeleportAnimHandler.Instance.Hide();
		}
		
		if (dataRevive.SquadUnitsWereDamaged)
		{
			dataRevive.SquadUnitsWereDamaged = false;
			FastMenu.self.ShowHealUnitsAnim();
			yield return new WaitForSeconds(0.5f);
		}

		CheckAndShowUnlocks();
		yield return new WaitForSeconds(0.1f);

		while(UnlockHanlder.self.pop.Visible) yield return new WaitForEndOfFrame();

		if(AETopMenu.self.notifyHandler.gameObject.activeInHierarchy)
			AETopMenu.self.notifyHandler.UpdateItems();
		FastMenu.self.Refresh();

		chaptersControl.ZoomIn(UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed), UserPrefs.GetStringByKey(UserPrefsKey.key_last_chapter_zoomed_pos).Vector3FromString(), true);
	}
	
	/// <summary>
	/// Looks up the last finished quest ID in questIDSceneID. For a matching row whose achievement
	/// is not yet unlocked, it marks the achievement and shows the unlock popup. For example,
	/// "reg_08_qst_1" is row 6, which unlocks mercenaries tier 2. "t01_camp_151" maps to Heroes,
	/// which has no case, so nothing happens. Already-unlocked achievements are skipped, so replays
	/// show nothing.
	/// </summary>
	void CheckAndShowUnlocks()
	{
		if(AETopMenu.self.notifyHandler.gameObject.activeInHierarchy)
			AETopMenu.self.notifyHandler.UpdateItems();

		string lastID = UserPrefs.GetStringByKey(UserPrefsKey.key_last_finished_quest_id);
		AE.Utils.print(" >>>>>>>>>>> SceneMap.CheckAndShowUnlocks : " + lastID);
		if(lastID != null)
		{
			for(int i = 0; i < questIDSceneID.GetLength(0); i++)
				if(questIDSceneID[i, 0].Equals(lastID))
				{
					AE.Utils.printFormat("CheckAndShowSceneUnlocks.sid : {0} => {1}", i, questIDSceneID[i, 1]);
					switch (questIDSceneID[i, 1])
					{
						case "Blacksmith":
							if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockBlacksmith))
							{
								AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockBlacksmith);
								UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockBlacksmith]);
							}
							break;
						case "Temple":
							if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockTemple))
							{
								AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockTemple);
								UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockTemple]);
							}
							break;
						case "Lottery":
							if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockLottery))
							{
								AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockLottery);
								UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockLottery]);
							}
							break;
						case "ShopUnits":
							if(i == 4)
							{
								if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockMercenaries))
								{
									AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockMercenaries);
									UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockMercenaries]);
								}
							}
							else if(i == 6)
							{
								if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockMercenariesTier2))
								{
									AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockMercenariesTier2);
									UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockMercenariesTier2]);
								}
							}
							else if(i == 8)
							{
								if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockMercenariesTier3))
								{
									AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockMercenariesTier3);
									UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockMercenariesTier3]);
								}
							}
							break;
						case "Training":
							if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockTraining))
							{
								AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockTraining);
								UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockTraining]);
							}
							break;
						case "Vault":
							if(!AE.AchievementsManager.Instance.IsUnlocked(AE.AchievementIndex.UnlockVault))
							{
								AE.AchievementsManager.Instance.MarkAsUnlocked(AE.AchievementIndex.UnlockVault);
								UnlockHanlder.self.Show(AE.AchievementsManager.Instance[AE.AchievementIndex.UnlockVault]);
							}
							break;
					}
				}

			// This tutorial check runs only when a last finished quest ID is stored.
			if(TutorialManager.Instance.CurrentStep == TutorialStep.State_11_00)
				TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.CurrentStep);
		}
	}

	/// <summary>
	/// Returns the buttons of chapters whose server status differs from the status stored in
	/// MapChaptersManager, in server order.
	/// </summary>
	System.Collections.Generic.List<MapChapterButton> HasChaptersToAnimate()
	{
		List<MapChapterButton> a = new List<MapChapterButton>();
		for(int i = 0; i < dataChapters.chapters.Count; ++i)
		{
			ChapterInfo chapter = dataChapters.chapters[i];
			if(chapter.status != MapChaptersManager.Instance.FindByID(chapter.chapterID).status)
			{
				a.Add(MapChapterButton.FindByChapterID(chapter.chapterID));
			}
		}

		return a;
	}

	System.Collections.IEnumerator coShowChaptersStatusChange()
	{
		CheckAndShowUnlocks();
		yield return new WaitForSeconds(0.1f);

		while(UnlockHanlder.self.pop.Visible) yield return new WaitForEndOfFrame();

		if(AETopMenu.self.notifyHandler.gameObject.activeInHierarchy)
			AETopMenu.self.notifyHandler.UpdateItems();
		FastMenu.self.Refresh();
		
		yield return new WaitForSeconds(0.25f);
		// Changed chapters are found only after the unlock popups and menu refresh, so each status
		// change is shown on a settled screen.
		List<MapChapterButton> bts = HasChaptersToAnimate();
		if(bts.Count > 0)
		{
			for(int i = 0; i < bts.Count; ++i)
			{
				// For each changed chapter, the camera pans to it over 0.5 s. The stored status is
				// then updated and saved, and the button redrawn. There is a 0.5 s pause between
				// chapters but none after the last. Because the status is saved, the same change
				// is not animated again.
				scrollCam.MovePosition(bts[i].transform.position, null, 0.5f);
				yield return new WaitForSeconds(0.5f);
				MapChaptersManager.Instance.FindByID(bts[i].Info.chapterID).status = bts[i].Info.status;
				MapChaptersManager.Instance.Save();
				bts[i].RefreshStatus();
				if(i != bts.Count-1) yield return new WaitForSeconds(0.5f);
			}
		}

		// Requests the unicorn, adds it to the player's units, plays the receive animation, then
		// polls every 0.5 s until OnUnicornAnimated sets unicornGot.
		if(AE.PlayerData.MustGiveUnicorn())
		{
			AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.GetUnicorn);
			AE.UnifiedRequest.Instance.Send((AE.DBOutput data) =>
			{
				UnitInfo ni = data.Unicorn;
				AE.PlayerData.PlayerUnits.units.Add(ni);

				SceneAdventures.self.CharAnim.ShowUnit(ni.Skin, true, ReceiveCharAnim.HideMode.DismissToCamp);
				SceneAdventures.self.CharAnim.delOnComplete += OnUnicornAnimated;
			});
			while(!unicornGot) yield return new WaitForSeconds(0.5f);
		}

		// Daily rewards appear last, and only once the tutorial has reached step 06_00 or later.
		if(AETopMenu.self.Info.HasUnclaimedDailyRewards && TutorialManager.Instance.CurrentStep >= TutorialStep.State_06_00)
			DailyRewardsPopup.self.Show();
	}
}
