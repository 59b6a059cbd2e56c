/*
 * Runs one clickable encounter tile on an adventure or dungeon floor. SetQuest binds a
 * DungeonQuest, picks the ground and cover sprites, looks up any stored explore result and draws
 * the icon through RefreshIconSprite. A click passes squad and status checks first. Then doRequest
 * either sends an Explore request and enters battle when no result is stored yet, or calls confirm
 * to play out the stored trap or chest outcome. Static fields carry the battle snapshot and the
 * last quest and encounter IDs across tiles, and items tracks every live tile from Awake to
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using AE;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using UnityEngine;
using EncounterType = Saga.Common.EncounterType;

public class QuestEncounterUI : Button
{
	public tk2dSpriteAnimator icon;
	public QuestEncounterCoverButton bt_cover;
	public tk2dSpriteCollectionData completeEncAtlas;
	public tk2dBaseSprite glow;
	public ParticleSystem ps_open_chest_sample;
	public ParticleSystem ps_trap_smoke_sample;
	/// <summary>
	/// Set only by SetQuest and read on every click path, so SetQuest has to run before the tile is
	/// clicked.
	/// </summary>
	DungeonQuest encounter;
	public DungeonQuest Encounter { get { return encounter; } }

	ParticleSystem ps_trap_smoke;
	/// <summary>
	/// Set on the first chest click so that later clicks return early while the open animation
	/// plays.
	/// </summary>
	bool isLootAndOpening;

	/// <summary>
	/// Built in doRequest just before go_battle; it is static so it outlives the tile that started
	/// the battle.
	/// </summary>
	public static BattleInfo battleInfo;
	public static string lastQuestID;
	public static string lastEncounterID;

	/// <summary>
	/// Awake adds each tile and OnDestroy removes it.
	/// </summary>
	public static List<QuestEncounterUI> items = new List<QuestEncounterUI>();
	public static long goBattleStart = 0;

	public static bool lastEncounterWon = false;

	/// <summary>
	/// Row 0 serves overworld floors and row 1 dungeon floors; SetQuest picks the row with
	/// isDungeon.
	/// </summary>
	static readonly string[][] tileNames = new string[][] {
		new string[] { "a009", "a020", "a021", "a022", "a023", "a024", "a027" },
		new string[] { "a028", "a029", "a030", "a031", "a032", "a033", "a034", "a035" },
	};
	
	protected override void Awake()
	{
		base.Awake();
		items.Add(this);
		bt_cover.encUI = this;
		// The icon starts hidden; the None case in RefreshIconSprite keeps it hidden.
		icon.GetComponent<Renderer>().enabled = false;
		glow.gameObject.SetActive(false);
	}
	protected override void Start()
	{
		base.Start();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		items.Remove(this);
	}

	protected override void OnClick()
	{
		base.OnClick();
		// Recorded before any early return, so even a blocked click marks this cover as current.
		QuestEncounterCoverButton.current = bt_cover;
		// An unfinished monster with a dead squad shows the defeat popup instead of exploring.
		if (encounter.EncounterType == EncounterType.Monster && encounter.status != QuestStatus.Finished 
			&&!SceneAdventures.self.IsSquadAlive)
		{
			AEPopup.GetPopUpByID("defeat").Show();
			return;
		}

		// Only Ready or Checked encounters go on. On a dungeon floor that is not the last, a
		// finished mandatory encounter acts as the way down: it descends if the floor is cleared,
		// otherwise it shows the descend popup with the key icon.
		if (encounter.status != QuestStatus.Ready && encounter.status != QuestStatus.Checked)
		{
			if (SceneAdventures.self.isDungeon&&!SceneAdventures.self.LastFloor&&Encounter.isMandatory
				&& Encounter.status == QuestStatus.Finished)
			{
				if (SceneAdventures.self.FloorCleared)
				{
					SceneAdventures.self.ButtonClick(AdventuresButton.Action.Descend);
				}
				else
				{
					Utils.SetSplitSprite(SceneAdventures.self.icon_key_descend, SceneAdventures.self.GetReceiveKeyIcon());
					AEPopup.GetPopUpByID("descend").Show();
				}
			}
			return;
		}
		if (encounter.EncounterType == EncounterType.Chest)
		{
			if (isLootAndOpening) return;
			isLootAndOpening = true;

			// The chest is marked Finished and its content added before the animation. The delayed
			// callback returns true while the open clip is still playing, and once it stops it
			// calls doRequest and returns false.
			encounter.status = QuestStatus.Finished;
			SceneAdventures.self.AddChestContent(result.items, trans.position, (string)Encounter.Id);
			icon.Play("enc_open_loot");
			AESoundManager.Instance.PlaySFX("tile_chest_open");
			TweenEngine.Instance.InvokeDelayed(() =>
			{
				if (icon.Playing) return true;
				doRequest();
				return false;
			}, delay:0.04f);
		}
		else doRequest();
	}

	void doRequest()
	{
		// A null result means no explore outcome is stored for this encounter yet.
		if (result == null)
		{
			int numItems = Utils.InventoryItemsCount(SceneAdventures.self.inventory.items, SceneAdventures.self.party.units);
			Utils.printFormat("InventoryItems : {0}/{1}", numItems, SceneAdventures.self.inventory.InventorySize);
			// An over-full inventory blocks exploring; for example, 21 items with a size of 20
			// shows the popup with "21/20".
			if (numItems > SceneAdventures.self.inventory.InventorySize)
			{
				SceneAdventures.self.lb_inv_count_max.text = "" + numItems + "/" + SceneAdventures.self.inventory.InventorySize;
				AEPopup.GetPopUpByID("inv_full").Show();
			}
			else
			{
				var request = UnifiedRequest.Instance;
				request.AppendRequest(RequestMode.Explore);
				request.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
				request.AppendInputField(InputParam.QuestID, SceneAdventures.self.QuestID);
				request.AppendInputField(InputParam.EncounterID, Encounter.Id.ToString());

				// Progress and unit state are saved and empty stacks dropped first, so the
				// snapshot in battleInfo holds current items.
				SceneAdventures.self.UpdateQuestProgress(true);
				SceneAdventures.self.SaveUnitsState();
				SceneAdventures.self.inventory.items.RemoveAll(obj => obj.itemCount == 0);

				battleInfo = new BattleInfo();
				battleInfo.bossKilled = SceneAdventures.self.QuestComplete;
				battleInfo.PlayerItems = SceneAdventures.self.inventory.items;
				battleInfo.PlayerUnits = SceneAdventures.self.party.units;
				battleInfo.PersistentPlayerActions = SceneAdventures.self.party.Actions;
				lastQuestID = SceneAdventures.self.QuestID;
				lastEncounterID = Encounter.Id.ToString();
				// Reset before each battle.
				lastEncounterWon = false;
				// Clears only the IgnoreReconnect bit and leaves the other options as they are.
				UnifiedRequest.Instance.Options &= ~SagaRequest.Options.IgnoreReconnect;
				// The reply only marks the encounter Checked; go_battle runs right away without
				// waiting for it.
				UnifiedRequest.Instance.Send( data => 
				{ 
					encounter.status = QuestStatus.Checked; 
				});
						
				go_battle();
			}
		}
		else confirm();
	}

	void confirm()
	{
		// Plays the stored result; Monster needs nothing here.
		switch (encounter.EncounterType)
		{
			case EncounterType.Monster:
			break;

			case EncounterType.Trap:
				// The trap is finished and redrawn first, so even a trap-immune squad sees it
				// spent before CheckKeyAndClaim.
				encounter.status = QuestStatus.Finished;
				RefreshIconSprite();

				if (SceneAdventures.self.IsSquadTrapImmune)
				{
					SceneAdventures.self.CheckKeyAndClaim();
					break;
				}

				SceneAdventures.self.trapApplied = true;

				BattleSlotBase trapTarget = null;
				// Kept in fields because OnTrapAnimFinished reads si and bs after the animation
				// ends.
				si = result.debuff;
				if (si != null)
				{
					GoogleAnaliticsComponent.Instance.LogEvent("trap", si.SkillID, string.Empty, 0);
					SceneAdventures.self.UpdateSquadUI();
					bs = BattleHandlerGenerator.self.BattleCalc.applyTrap(si);
					if (bs != null && bs.Count != 0) trapTarget = bs[0];
				}
				icon.Play("enc_open_trap");

				// The handler unsubscribes itself, so each trap animation triggers it once.
				icon.AnimationCompleted += OnTrapAnimFinished;
				AESoundManager.Instance.PlaySFX("tile_trap");
				break;

			case EncounterType.Chest:
				SceneAdventures.self.needInventoryCheck = true;
				RefreshIconSprite();
				AESoundManager.Instance.PlaySFX("chest_open");
				// With currency in the chest, a particle burst plays on the icon and the content
				// appears after half its duration, but only if the tile is still active.
				if (result.items != null && HasCurrencyInChest(result.items))
				{
					ParticleSystem openChestEffect = (ParticleSystem)Instantiate(ps_open_chest_sample);
					openChestEffect.transform.parent = icon.transform;
					openChestEffect.transform.localPosition = new Vector3(0f, 0.7f, -0.25f);
					openChestEffect.Play();
					TweenEngine.Instance.InvokeDelayed(() =>
					{
						if (gameObject.activeInHierarchy)
							SceneAdventures.self.ShowChestContent(result.items, trans.position, (string)Encounter.Id);
						return false;
					}, openChestEffect.duration * 0.5f);
				}
				else
				{
					SceneAdventures.self.ShowChestContent(result.items, trans.position, (string)Encounter.Id);
				}
				break;
		}
	}

	public static void go_battle()
	{

		// Ticks from local time when the battle scene is entered.
		goBattleStart = DateTime.Now.Ticks;
		SceneBattle.self.Enter();



	}

	//ダメージ効果
	void OnTrapAnimFinished(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	{
		icon.AnimationCompleted -= OnTrapAnimFinished;

		// A tile deactivated during the animation skips the explosion and all later steps.
		if (!gameObject.activeInHierarchy) return;
		ParticleSystem trapEffect = (ParticleSystem)Instantiate(bt_cover.ps_trap_explosion_sample);
		trapEffect.transform.parent = bt_cover.transform.parent;
		trapEffect.transform.localPosition = Vector3.zero;
		trapEffect.Play();
		// After a quarter of the explosion duration, the trap tooltip shows at most once, since a
		// UserPrefs flag stores it. The trap is then shown on the first hit unit, two units along
		// -forward from the tile; with no hit, CheckKeyAndClaim runs instead.
		TweenEngine.Instance.InvokeDelayed(() =>
		{
			if (!gameObject.activeInHierarchy) return false;

			if (!UserPrefs.GetBoolWithKey(UserPrefsKey.key_tooltip_trap))
			{
				UserPrefs.SetBoolWithKey(UserPrefsKey.key_tooltip_trap, true);
				TutorialBehaviour.self.ShowTrapToolTip(this, SceneAdventures.self.Floor);
			}
			if (si != null && bs != null && bs.Count != 0)
				SceneAdventures.self.ShowTrap(si, AdventureSquadUnit.FindByUnitID(bs[0].Entity.UnitID), trans.position - Vector3.forward * 2.0f);
			else
				SceneAdventures.self.CheckKeyAndClaim();
			return false;
		}, bt_cover.ps_trap_explosion_sample.duration*0.25f);
	}
	private bool HasCurrencyInChest(InventoryItemInfoList items)
	{
		// Returns true at the first currency item; an empty list gives false.
		for (int i = 0; i < items.Count; i++)
		{
			if (items[i].itemType.Equals(RewardItemType.Currency))
				return true;
		}
		return false;
	}
	/// <summary>
	/// Returns true at the first item that is not currency; an empty list gives false.
	/// </summary>
	private bool HasNoneCurrencyInChest(InventoryItemInfoList items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (!items[i].itemType.Equals(RewardItemType.Currency))
				return true;
		}
		return false;
	}
	public void Autoclick()
	{
		// autoclick is true only during the synchronous part of OnClick; delayed callbacks see it
		// as false.
		autoclick = true;
		OnClick();
		autoclick = false;
	}

	public void SetQuest(DungeonQuest encounter)
	{
		this.encounter = encounter;

		if (encounter.EncounterType == EncounterType.Chest)
			glow.SetSprite("a001");
		else if (encounter.EncounterType == EncounterType.Monster)
			glow.SetSprite(encounter.isMandatory ? "a002" : "a000");

		// ground tile
		var tileType = SceneAdventures.self.isDungeon ? 1 : 0;
		// Index = ((X+1)*(Y+1) + current minute) mod row length. For example, a dungeon tile at
		// X=2, Y=1 at minute 30 gives (3*2+30)%8 = 4.
		SetDefaultSpriteName(tileNames[tileType][((encounter.X+1)*(encounter.Y+1) + DateTime.Now.Minute)%tileNames[tileType].Length]);
		rend2.FlipX = UnityEngine.Random.value > 0.5f;

		// icon
		EncounterIcon.Encounter e;
		e = new EncounterIcon.Encounter();
		int w = SceneAdventures.self.Floor.width;
		int h = SceneAdventures.self.Floor.height;
		// Only 4x4, 4x5, 5x4, 5x5 and 5x6 floors pick an icon; other sizes keep the
		// default-constructed Encounter.
		if (w==4) { if (h==4) e = R.encIcons.Get4x4Icon(encounter.X, encounter.Y); }
		if (w==4) { if (h==5) e = R.encIcons.Get4x5Icon(encounter.X, encounter.Y); }
		if (w==5) { if (h==4) e = R.encIcons.Get5x4Icon(encounter.X, encounter.Y); }
		if (w==5) { if (h==5) e = R.encIcons.Get5x5Icon(encounter.X, encounter.Y); }
		if (w==5) { if (h==6) e = R.encIcons.Get5x6Icon(encounter.X, encounter.Y); }
		bt_cover.SetDefaultSpriteName(e.icon);
		bt_cover.SetDisabledSpriteName(e.icon);
		
		bt_cover.GetComponent<tk2dSprite>().FlipX = e.flipped;
		bt_cover.InitAfterParent();

		// Finding a stored result here sends a later click on an already explored encounter to
		// confirm instead of a new request.
		result = SceneAdventures.self.FindExploreByDungeonQuestID((string)encounter.Id);
		RefreshIconSprite();
	}

	public void RefreshIconSprite()
	{
		switch (encounter.EncounterType)
		{
			case EncounterType.None:
				icon.GetComponent<Renderer>().enabled = false;
				break;

			case EncounterType.Chest:
				if (encounter.status == QuestStatus.Finished)
					icon.Sprite.SetSprite(completeEncAtlas,completeEncAtlas.GetSpriteIdByName("complete_chest"));
				else
					icon.Play("enc_loot");
				break;

			case EncounterType.Trap:
				if (encounter.status == QuestStatus.Finished)
				{
					icon.Sprite.SetSprite(completeEncAtlas,completeEncAtlas.GetSpriteIdByName("complete_trap"));
					// The smoke effect is created once per tile and replayed on later refreshes.
					if (ps_trap_smoke == null)
					{
						ps_trap_smoke = (ParticleSystem)Instantiate(ps_trap_smoke_sample);
						ps_trap_smoke.transform.parent = icon.transform;
						ps_trap_smoke.transform.localPosition = new Vector3(0f, -0.07f, -0.5f);
					}
					ps_trap_smoke.Play();
				}
				else
					icon.Play("enc_trap");
				break;

			case EncounterType.Monster:
				if (encounter.status == QuestStatus.Finished)
					icon.Sprite.SetSprite(completeEncAtlas,completeEncAtlas.GetSpriteIdByName(encounter.isMandatory ? "complete_boss" : "complete_monster"));
				else
					icon.Play(encounter.isMandatory ? "enc_boss" : "enc_monster");
				break;
		}
	}

	public void ApplyCoverState()
	{
		// Any status except NotReady reveals the cover.
		if (encounter.status != QuestStatus.NotReady)
			bt_cover.State = QuestEncounterCoverButton.Status.Discovered;
	}


	RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResult result;
	BattleSlots bs;
	SkillInfo si;
	bool autoclick;

	static Predicate<InventoryItemInfo> rn;
}
