/*
 * Runs the training scene, where the player spends gems to level up units. Enter resets per-visit
 * state, subscribes popup and splash handlers, requests the cost tables only on the first visit,
 * and sorts units so squad members come first before filling the scroll view. An upgrade passes
 * from a TrainingItemUI click through the "level_up" popup, train_on_hide and the slot's bar
 * animation to UpgradeSelectedUnit, which changes the unit locally. On leaving, the upgraded units
 * and the total gems spent are queued as one save request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

using AE;
using Saga.Database;
using Saga.Utils;

public class SceneTraining : Chamber
{
	public AEScrollViewHandler scrollView;
	public TextMeshPro lb_lvlup_cost;

	private RequestPlayerUnits.PlayerUnitsResult playerUnits;
	private bool didUpgrade = false;
	private bool showingUnitInfo = false;
	private bool doUpgrade = false;
	
	/// <summary>
	/// Units cannot be trained past the player's own level: GetUnitState returns
	/// UnitEqualPlayerLevel once a unit's level reaches this value.
	/// </summary>
	public int MaxTrainLevel { get { return PlayerData.StatusBarInfo.level; } }
	
	private int unitIndex = 0;
	private int gemsSpent = 0;
	
	/// <summary>
	/// Deduplicated, so each upgraded unit appears once in the save list however many levels it
	/// gained.
	/// </summary>
	private List<string> upgradedUnitIDs = new List<string>();

	/// <summary>
	/// Static so TrainingItemUI can hand over the selection and cost. The cost tables stay cached
	/// across visits until OnDestroy clears them.
	/// </summary>
	public static TrainingItemUI currentSelectedSlot;
	public static int costGems;
	public static RequestTrainingItems.Data data;


	public static SceneTraining self = null;

	protected override void Awake ()
	{
		base.Awake();
		self = this;

		/*
		 * setup ScrollViewHandler
		 */
		scrollView.del_ItemsCount = () => {
			return playerUnits.units.Count;
		};
		scrollView.del_SetItemAtRow = (GameObject obj, int index) => {
			TrainingItemUI ti = obj.GetComponent<TrainingItemUI>();
			ti.SetUnit(playerUnits.units[index], index);
		};
	}

	protected override void Start ()
	{
		base.Start();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		self = null;
		data = null;
	}

	protected override void Enter ()
	{
		didUpgrade = false;
		showingUnitInfo = false;
		doUpgrade = false;
		upgradedUnitIDs.Clear();

		unitIndex = 0;
		gemsSpent = 0;

		// Back first closes the unit info view if it is open. Otherwise it queues a save of the
		// changed units, but only if something was upgraded, and then returns to the previous
		// level.
		AETopMenu.OnLeaveSceneDelegated = () => {
			if (showingUnitInfo) {
				ToogleUnitInfoVisible(false);
			}
			else if (didUpgrade) {
				TrainingOutDataList listUnits = new TrainingOutDataList();
				foreach (UnitInfo unit in playerUnits.units) {
					if (upgradedUnitIDs.Contains(unit.UnitID)) {
						listUnits.Add(new TrainingOutData(unit.UnitID, unit.Level, unit.Experience));
						GoogleAnaliticsComponent.Instance.LogEvent("training", unit.CharacterID, "level_" + unit.Level, 0);
					}
				}

				GA.FirstPurchaseForGemsAndAfterGemsPurchase("service_training", gemsSpent);
				GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", "service_training", gemsSpent);

				UnifiedRequest.Instance.AppendRequest(RequestMode.TrainingSaveUnitsLevelUp);
				UnifiedRequest.Instance.AppendInputField(InputParam.TrainingData, listUnits);
				UnifiedRequest.Instance.AppendInputField(InputParam.SpentGems, gemsSpent);

				Utils.LoadLastLevel();
			}
			else {
				Utils.LoadLastLevel();
			}
		};
		
		// Each subscription is removed in Exit; without that, handlers would pile up on every
		// re-entry.
		BuyPremiumPopUp.Instance.Popup.OnDidHide += scrollView.ReloadData;
		SplashOverlay.self.OnSplashFull += splash_screen_toogle;
		AEPopup.GetPopUpByID("level_up").OnDidHide += train_on_hide;
		
		AETopMenu.self.RequestData((finilize) => {
			// перед началом, отправим запрос данных, только если они уже раньше не запрашивали
			if (data == null) {
				UnifiedRequest.Instance.AppendRequest(RequestMode.TrainingItems);
			}
			// This lambda parameter shadows the static field, which is why the field is written as
			// SceneTraining.data.
			UnifiedRequest.Instance.Send((data) => {
				AEUnitInfo.self.SetEquipItems(PlayerData.Inventory.items);
				if (SceneTraining.data == null) {
					SceneTraining.data = UnifiedRequest.Data.TrainingItems;
				}
				playerUnits = PlayerData.PlayerUnits;
				// Units with a squad slot sort ahead of those without. List.Sort is not stable, so
				// the order within each group is not kept.
				playerUnits.units.Sort((x,y) => {
					if (x.Slot != UnitInfo.SquadSlot.NONE && y.Slot == UnitInfo.SquadSlot.NONE) return -1;
					if (x.Slot == UnitInfo.SquadSlot.NONE && y.Slot != UnitInfo.SquadSlot.NONE) return 1;
					return 0;
				});
				
				// The base Enter runs only after the data has arrived and the units are sorted.
				base.Enter();
				// отображение верстки
				scrollView.SetScrollToItem(0);
				scrollView.ReloadData();
				
				finilize();
			});
		});
	}

	protected
	override void Exit ()
	{
		BuyPremiumPopUp.Instance.Popup.OnDidHide -= scrollView.ReloadData;
		SplashOverlay.self.OnSplashFull -= splash_screen_toogle;
		AEPopup.GetPopUpByID("level_up").OnDidHide -= train_on_hide;

		base.Exit();
	}

	// ---------------
	private void splash_screen_toogle () {
		// Runs once the splash fully covers the screen, so the switch between the list and the
		// unit info is hidden from the player.
		scrollView.gameObject.SetActive(!showingUnitInfo);
		AEUnitInfo.self.gameObject.SetActive(showingUnitInfo);
		if (showingUnitInfo) {
			BattleSlots slots = new BattleSlots();
			// setting up ui
			slots.Add(BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(playerUnits.units[unitIndex]));
			AEUnitInfo.self.SetUnitsInfo(slots, 0);
		}
	}
	private void train_on_hide () {
		// The popup hides on both Yes and No, but only Yes sets doUpgrade. Input stays disabled
		// until the slot's on_progress_end turns it back on.
		if (doUpgrade) {
			doUpgrade = false;
			R.InputEnabled = false;
			currentSelectedSlot.AnimateProgress();
		}
	}

	// public
	public void ToogleUnitInfoVisible(bool visible, int unitIndex = 0)
	{
		// Only stores the request; the views are swapped later in splash_screen_toogle.
		showingUnitInfo = visible;
		this.unitIndex = unitIndex;
		SplashOverlay.self.Splash(0.5f);
	}

	public void ButtonClick (TrainingButton.Action action)
	{
		switch (action) {
		case TrainingButton.Action.LevelUpNo:
			AEPopup.GetPopUpByID("level_up").Hide();
			break;
		case TrainingButton.Action.LevelUpYes:
			doUpgrade = true;
			AEPopup.GetPopUpByID("level_up").Hide();
			break;
		}
	}

	public void UpgradeSelectedUnit()
	{
		GA.FirstPurchaseForGemsAndAfterGemsPurchase(currentSelectedSlot.unit.CharacterID, costGems);

		didUpgrade = true;
		gemsSpent += costGems;

		UnitInfo unit = currentSelectedSlot.unit;
		if (!upgradedUnitIDs.Contains(unit.UnitID)) {
			upgradedUnitIDs.Add(unit.UnitID);
		}
		unit.Level++;

		GoogleAnaliticsComponent.Instance.LogEvent("levelup", unit.CharacterID, "level_" + unit.Level, 0);
		// After a level-up, experience resets to 0. The exception is reaching the last level in
		// listExp, where it is set to that level's full cost, e.g. last level 30 with cost 5000
		// gives Experience 5000. An entry for the new level must exist.
		unit.Experience = (unit.Level == data.listExp[data.listExp.Count - 1].level) ? (int)data.listExp.Find((LevelCost obj) => obj.level == unit.Level).Cost : 0;

		// Only the shown balance changes here; the total spent is sent with the save request on
		// leaving.
		AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - costGems, true);
		
		// The slot is redrawn and input restored 0.1 s later.
		TweenEngine.Instance.InvokeDelayed(() => {
			currentSelectedSlot.Refresh();
			R.InputEnabled = true;
			return false;
		}, 0.1f);
	}

	/// <summary>
	/// Cost = ceil(coin cost × (1 − exp/expFull)). For example, exp 50 of 200 with a coin cost of
	/// 40 gives ceil(30) = 30 gems. Checks run in order: level cap, player-level cap, then
	/// affordability. The tables must hold entries for unit.Level.
	/// </summary>
	public static UnitLevelUpState GetUnitState(UnitInfo unit, out int missMoneyCount, out int costCoins, out float fraction, out float expFull)
	{
		missMoneyCount = 0;
		costCoins = 0;

		float expCur = (float)unit.Experience;
		expFull = data.listExp.Find((LevelCost obj) => obj.level == unit.Level).Cost;
		float frac = expCur / expFull;
		float costCoinsF = data.listCoins.Find((LevelCost obj) => obj.level == unit.Level).Cost;
		costCoins = Mathf.CeilToInt( costCoinsF * (1f-frac) );
		fraction = frac;

		if (unit.Level == AETopMenu.self.Info.level_max) {
			return UnitLevelUpState.LevelMaxed;
		}
		else if (self.MaxTrainLevel <= unit.Level) {
			return UnitLevelUpState.UnitEqualPlayerLevel;
		}
		else if (AETopMenuGems.self.Gems >= costCoins) {
			return UnitLevelUpState.Upgradeable;
		}
		else {
			missMoneyCount = costCoins - AETopMenuGems.self.Gems;
			return UnitLevelUpState.NoMoney;
		}
	}

	public static float getCostByTier(LevelCost lc)
	{
		return lc.Cost;
	}
}
