/*
 * Fills and shows the popup for an Open quest: title, a description that scrolls by itself, the
 * enemy level label, NPC art, action buttons and a scrolling reward list. ShowQuestDesc stores the
 * quest and its popup result. The reward list reads result.rewards through the ItemsCount and
 * SetItemAtRow delegates set in Awake. Clicking a reward fades the list out and a detail panel
 * (rii) in, and HideRewardInfo reverses that. Coroutines are started by name so they can be
 * stopped by name on hide, disable or restart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using TMPro;
using Saga.Common;
using Saga.Database.Entities;
using AE;

public class MapQuestInfoPopUp : MonoBehaviour
{
	static float animTime = 0.25f;

	/// <summary>
	/// Singleton set in Awake and cleared in OnDestroy; reward buttons and quest buttons call
	/// through it.
	/// </summary>
	public static MapQuestInfoPopUp self;
	public AEPopup pop { get; private set; }

	public tk2dSprite quest_icon;
	public TextMeshPro lb_title;
	public tk2dUIScrollableArea scrollDesc;
	public TextMeshPro lb_desc;
	public TextMeshPro lb_dificulty;
	public SpriteRenderer npc_bg;
	public SpriteRenderer npc_icon;

	public AEScrollViewHandler scrollViewRewards;

	public GameObject rii; //reward info
	public TextMeshPro rii_title;
	public TextMeshPro[] rii_descs;
	public TextMeshPro rii_count;
	public UniversalSprite rii_icon;
	public tk2dSprite rii_rarity;

	public MapButton bt_temple;
	public MapButton bt_shop;

	public MapButton bt_double_reward;
	public TextMeshPro lb_double_reward_timer;

	public Tooltip tooltip_doubleRewards;

	//the quest that is being showed
	[HideInInspector] public EncounterInfo quest;
	/// <summary>
	/// Null until the first ShowQuestDesc; ItemsCount then reports zero rows.
	/// </summary>
	RequestDungeonPopupInfo.RequestDungeonPopupInfoResult result;

	/// <summary>
	/// Local NPC position taken in Awake; only its x is later changed per NPC.
	/// </summary>
	Vector3 npc_loc_pos;

	void Awake() {
		self = this;

		pop = GetComponent<AEPopup>();
		pop.OnDidShow += delegate {
			// Content length is the label's full height plus a 0.5 margin, measured once the popup
			// has shown.
			scrollDesc.ContentLength = Utils.GetGameObjectBounds(lb_desc.transform).extents.y * 2 + 0.5f;
		};
		pop.OnWillShow += delegate {
			// Each show starts with the detail panel hidden and the reward list visible, with no
			// animation.
			rii.gameObject.SetActive(false);
			HideRewardInfo(false);
		};

		pop.OnDidHide += delegate {
			// coDiffGlow loops forever, so it must be stopped here when the popup hides.
			StopCoroutine("coDiffGlow");
		};

		npc_loc_pos = npc_icon.transform.localPosition;
		scrollDesc.backgroundUIItem.OnDown += OnDescScrollDown;

		scrollViewRewards.del_ItemsCount = ItemsCount;
		scrollViewRewards.del_SetItemAtRow = SetItemAtRow;
		scrollViewRewards.ReloadData();
	}

	void Start() {
		tooltip_doubleRewards.gameObject.SetActive(false);
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
		StopCoroutine("coDescScroll");
		StopCoroutine("coRewardVideo");
	}
	
	void OnDestroy() {
		self = null;
	}
	
	bool usedDescScroll;
	/// <summary>
	/// The first touch on the description stops the auto-scroll and snaps the text to the top. The
	/// flag is reset by every ShowQuestDesc.
	/// </summary>
	void OnDescScrollDown() {
		if (!usedDescScroll) {
			usedDescScroll = true;
			StopCoroutine("coDescScroll");

			Vector3 lbp = lb_desc.transform.localPosition;
			lbp.y = 0;
			lb_desc.transform.localPosition = lbp;
		}
	}
	
	int ItemsCount() {
		return result == null ? 0 : result.rewards.Count;
	}

	void SetItemAtRow(GameObject obj, int index) {
		obj.GetComponent<MapQuestInfoPopUpRewardButton>().SetItem(index, result.rewards[index]);
	}
	
	public void ShowQuestDesc(EncounterInfo quest, RequestDungeonPopupInfo.RequestDungeonPopupInfoResult result) {
		this.quest = quest;
		this.result = result;
		// The double-reward button is hidden for IDs containing "main"; this check is
		// case-sensitive.
		bt_double_reward.gameObject.SetActive(!quest.QuestID.ToString().Contains("main"));

		lb_title.text = LocalLang.findTextWithStringId(quest.Name);
		scrollDesc.SetScrollPercentWithoutEvent(0);
		lb_desc.text = LocalLang.findTextWithStringId(quest.Description);
		lb_desc.ForceMeshUpdate();
		usedDescScroll = false;
		StartCoroutine("coDescScroll");
		
		lb_dificulty.text = LocalLang.findTextWithStringId("txt_id_level_enemy") + " " + result.minLvl;
		
		StartCoroutine("coDiffGlow");

		// Stop before starting so reopening the popup never leaves two timer loops writing the
		// label.
		StopCoroutine("coRewardVideo");
		StartCoroutine("coRewardVideo");

		npc_bg.sprite =  SpriteManager.findManagerByNameOrAdd("thumbnails").findSpriteByName(quest.LocationImage);
		Sprite sprSp, sprMskSp;
		SpriteManager.findManagerByNameOrAdd("npcs").findSpriteAndMaskByName(result.npc, out sprSp, out sprMskSp);
		Utils.SetSplitSprite(npc_icon, new SpriteSplit(sprSp, sprMskSp));
			
		Vector3 originalNpcPos = npc_icon.transform.localPosition;
		if (result.npc != null)
			npc_loc_pos.x = result.npc.ToLower().Contains("left") ?  -10.96f : 10.96f;
		npc_icon.transform.localPosition = Utils.CalcNPCPosition(npc_icon, npc_loc_pos);
			
		if (quest.Type == QuestType.Main)
			quest_icon.SetSprite("a161");
		else if (quest.Difficulty == QuestDifficulty.Easy)
			quest_icon.SetSprite("a158");
		else if (quest.Difficulty == QuestDifficulty.Medium)
			quest_icon.SetSprite("a160");
		else if (quest.Difficulty == QuestDifficulty.Hard)
			quest_icon.SetSprite("a159");

		MapButton.FindByAction(MapButton.Action.GoQuest).Active = quest.Status != QuestStatus.Completed;
		// Shop and temple appear from tutorial step State_07_00 on; the temple only becomes
		// clickable once its achievement is unlocked.
		bt_shop.gameObject.SetActive(TutorialManager.Instance.CurrentStep >= TutorialStep.State_07_00);
		
		bt_temple.gameObject.SetActive(TutorialManager.Instance.CurrentStep >= TutorialStep.State_07_00);
		bt_temple.Active = AchievementsManager.Instance.IsUnlocked(AchievementIndex.UnlockTemple);

		scrollViewRewards.ReloadData();
		scrollViewRewards.SetScrollPosition(0);
		GetComponent<AEPopup>().Show();
	}

	public void ShowRewardInfo(int index) {
		// Buttons are disabled during the fade and turned back on by the delayed callback below,
		// so clicks can't overlap transitions.
		MapQuestInfoPopUpRewardButton.ToogleActiveAll(false);

		InventoryItemInfo ri = result.rewards[index];
		rii.gameObject.SetActive(true);
		rii_title.text = LocalLang.findTextWithStringId(ri.name);
		// Counts under 2 show no number.
		rii_count.text = ri.itemCount < 2 ? string.Empty : ri.itemCount.ToString();

		string[] tmp;
		// Boss-rarity items get a multi-line equipment description; all others get a single
		// localized line.
		if (ri.itemType == RewardItemType.Item && ri.rarity == Rarity.Boss)
			tmp = AE.Utils.GetEquipmentDesc(ri);
		else
			tmp = new string[]{ LocalLang.findTextWithStringId(ri.description) };

		// Lines past the description's length are hidden. Each shown line sits under the previous
		// one by that line's height plus 0.1: a line at y=0 with height 0.8 puts the next at
		// y=-0.9.
		for (int i = 0; i < rii_descs.Length; i++) {
			if (i < tmp.Length) {
				rii_descs[i].gameObject.SetActive(true);
				rii_descs[i].text = tmp[i];
				if (i > 0) {
					Vector3 localPos = rii_descs[i].transform.localPosition;
					localPos.y = rii_descs[i - 1].transform.localPosition.y - AE.Utils.GetGameObjectBounds(rii_descs[i-1].transform).extents.y * 2 - 0.1f;
					rii_descs[i].transform.localPosition = localPos;
				}
				rii_descs[i].ForceMeshUpdate();
			} else
				rii_descs[i].gameObject.SetActive(false);
		}

		rii_icon.SetSprite(Utils.GetSpriteIconByItemType(ri));

		Utils.SetRarity(rii_rarity, ri.itemType, ri.rarity);
		Utils.IterateChildren(rii.transform, (Transform t) => {
			Utils.Fade(t, true, animTime);
		});

		Utils.IterateChildren(scrollViewRewards.transform, (Transform t) => {
			Utils.Fade(t, false, animTime);
		});
		TweenEngine.Instance.InvokeDelayed(delegate() { scrollViewRewards.gameObject.SetActive(false); MapQuestInfoPopUpRewardButton.ToogleActiveAll(true); return false;}, animTime);
	}
	
	/// <summary>
	/// With animated false every duration is 0, so the panel is dropped and the list restored at
	/// once.
	/// </summary>
	public void HideRewardInfo(bool animated) {
		MapQuestInfoPopUpRewardButton.ToogleActiveAll(false);

		Utils.IterateChildren(rii.transform, (Transform t) => {
			Utils.Fade(t, false, animated ? animTime : 0);
		});

		TweenEngine.Instance.InvokeDelayed(delegate() { rii.gameObject.SetActive(false); MapQuestInfoPopUpRewardButton.ToogleActiveAll(true); return false;}, animated ? animTime : 0);


			//reward info button
		scrollViewRewards.gameObject.SetActive(true); 
		Utils.IterateChildren(scrollViewRewards.transform, (Transform t) => {
			Utils.Fade(t, true, animated ? animTime : 0);
		});
	}

	
	/// <summary>
	/// Starts the text one visible-area below the top and slides it until its bottom meets the
	/// bottom of the view, at 2 seconds per unit. With a visible length of 4 and text 10 tall, it
	/// goes from -4 to 6 in 20 seconds. Text that fits gives time 0, so the loop never runs.
	/// </summary>
	IEnumerator coDescScroll() {
		Vector3 start = lb_desc.transform.localPosition;
		start.y = -scrollDesc.VisibleAreaLength;
		lb_desc.transform.localPosition = start;
		Vector3 end = start;
		end.y = Mathf.Max(0, Utils.GetGameObjectBounds(lb_desc.transform).extents.y * 2 - scrollDesc.VisibleAreaLength);
		
		float time = Vector3.Distance(start, end) * 2f;
		float step = 0;
		// Clamping makes step land exactly on time, so this exact comparison ends the loop.
		while (step != time) {
			step = Mathf.Clamp(step + Time.deltaTime, 0, time);
			lb_desc.transform.localPosition = Vector3.Lerp(start, end, step / time);
			
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator coDiffGlow() {
		while (true) {
			// The underlay dilate pulses between 0 and 0.6 on unscaled time, so it keeps going
			// while the game is paused.
			float val  = Mathf.Abs(Mathf.Sin(Time.unscaledTime * 1.75f)) * 0.6f;
			lb_dificulty.fontSharedMaterial.SetFloat("_UnderlayDilate", val);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Runs only when ads are initialized and a QuestDoubleReward entry exists. It refreshes every
	/// 0.25 s, turning milliseconds left into seconds, and stops after showing the ready text at
	/// zero.
	/// </summary>
	IEnumerator coRewardVideo() {
		if (AdsManager.Instance.IsInitialized) {
			RewardingVideoItem rew = PlayerData.RewardingVideoList.Find((RewardingVideoItem obj) => { return obj.type == RewardingVideoType.QuestDoubleReward; });
			
			if (rew != null) {
				long time;
				do {
					time = rew.GetTimeLeft();
					lb_double_reward_timer.text = time == 0 ? LocalLang.findTextWithStringId("lb_ready") : Utils.StringTimeFromSeconds((int)(time * 0.001));
					yield return new WaitForSeconds(0.25f);
				} while (time > 0);
			}
		}
	}
}
