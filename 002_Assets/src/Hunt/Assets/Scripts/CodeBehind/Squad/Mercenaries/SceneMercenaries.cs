/*
 * Runs the mercenary shop scene: Enter fetches the mercenary list, then the units of the selected
 * tier are shown in a recycled scroll view. Purchases are handled locally at first: gems are
 * deducted, the unit is added to the player's units and its ID is queued in newUnitsIDs. All
 * queued IDs go into a MercenariesSave request only when the player leaves through the top menu.
 * Enter subscribes to popup, animation and splash events, and Exit removes the same handlers, so
 * the two must stay paired. Tier tabs, row buttons and the buy popup all call back through the
 * static self.
 */
using UnityEngine;
using System.Collections;
using AE;
using Saga.Common;
using System.Collections.Generic;
using TMPro;

public class SceneMercenaries : Chamber
{
	public static SceneMercenaries self;

	/// <summary>
	/// Full server list for this visit. refreshUI filters it into units, and the leave handler
	/// looks up prices in it.
	/// </summary>
	MercenaryInfoList unitsAllImutable = new MercenaryInfoList();
	MercenaryInfoList units = new MercenaryInfoList();
	/// <summary>
	/// Units bought since Enter. The list is cleared on each Enter and sent to the server on leave.
	/// </summary>
	ItemIDCountList newUnitsIDs = new ItemIDCountList();
	/// <summary>
	/// Holds the single stat block shown in the unit info view.
	/// </summary>
	BattleSlots bs = new BattleSlots();

	public TextMeshPro lb_remark;
	public TextMeshPro lb_timer;
	public TextMeshPro lb_pop_merc_price;

	public AEScrollViewHandler scrollView;
	public GameObject placeholder;
	public SpriteRenderer receiveUnitIcon;

	public GameObject mainUI;
	public GameObject unitInfoUI;
	
	//flags
	bool showUnitInfo = false;

	/// <summary>
	/// Remaining time in milliseconds, counted down by coUpdateTimer.
	/// </summary>
	long timeLeft;
	/// <summary>
	/// Set by a row before the buy popup or the info view opens. The popup, the hire action and
	/// on_splash read it.
	/// </summary>
	[HideInInspector] public MercenaryInfo SelectedUnit;
	[HideInInspector] public bool SelectedUnitWithMaxLvl;

	Tier currentTier;
	Tier lastTier;
	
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
	
	protected override void Start() 
	{
		base.Start();

		// The scroll view pulls its row count and its row content through these delegates, and
		// both read units.
		scrollView.del_ItemsCount = ItemsCount;
		scrollView.del_SetItemAtRow = SetItemAtRow;
	}

	protected override void Enter()
	{
		units.Clear();
		newUnitsIDs.Clear();
		showUnitInfo = false;
		
		bs.Clear();
		scrollView.gameObject.SetActive(true);
		placeholder.SetActive(false);

		unitInfoUI.SetActive(false);
		
		// Every visit starts on tier 1.
		currentTier = Tier.MERCENARY_1;
		lastTier = Tier.MERCENARY_NEVER;

		// Top-menu back first closes the unit info view if it is open. Otherwise it leaves, after
		// queuing a save of any purchases.
		AETopMenu.OnLeaveSceneDelegated = delegate {
			if(showUnitInfo) {
				self.ShowUnitInfo(false);
			} else if(newUnitsIDs.Count != 0) {
				for (int i = 0; i < newUnitsIDs.Count; i++)
				{
					// Logs each purchase with the price looked up by ID in the unfiltered list,
					// because units only holds the current tier.
					GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", newUnitsIDs[i].id, unitsAllImutable.Find(delegate(MercenaryInfo obj) { return obj.UnitID.ToString().Equals(newUnitsIDs[i].id); }).unitPrice);
					GA.FirstPurchaseForGemsAndAfterGemsPurchase(newUnitsIDs[i].id, 0);
					NewSeekerManager.Instance.AddSeekerIDs(new string[] { newUnitsIDs[i].id} );
				}
				//send to buy
				UnifiedRequest.Instance.AppendRequest(RequestMode.MercenariesSave);
				UnifiedRequest.Instance.AppendInputField(InputParam.BuyUnits, newUnitsIDs);
				// When the response arrives, the player's stored mercenary IDs are replaced with
				// the saved ones.
				UnifiedRequest.Instance.OnComplete(delegate (DBOutput data) {
					PlayerData.Mercenaries_UpdateUnitsIDs(data.SavedMercs);
				});
				Utils.LoadLastLevel();
			} else {
				Utils.LoadLastLevel();
			}
		};

		//addEventListeners
		SceneAdventures.self.CharAnim.delOnComplete += pop_receive_unit_on_did_hide;
		SplashOverlay.self.OnSplashFull += on_splash;
		
		BuyPremiumPopUp.Instance.Popup.OnDidHide += scrollView.ReloadData;
		AEPopup.GetPopUpByID("buy_unit").OnWillShow += pop_buy_unit_on_will_show;
		
		AETopMenu.self.RequestData(delegate(voidEmpty finilize)
		{
			UnifiedRequest.Instance.AppendRequest(RequestMode.Mercenaries);

			UnifiedRequest.Instance.Send(delegate(DBOutput data) {
				// Copied into a new list because units becomes the server's list object itself,
				// and refreshUI clears it.
				unitsAllImutable = new MercenaryInfoList();
				unitsAllImutable.AddRange(data.Mercenaries.mercenaries);

				units = data.Mercenaries.mercenaries;
				timeLeft = data.Mercenaries.timeLeft;
				
				Utils.print(" =========>>>> timeLeft : " + timeLeft);
				
				// base.Enter runs only after the data has arrived, so the scene opens with its
				// list ready.
				base.Enter();
				
				refreshUI();
				
				finilize();
			});
		});
	}

	protected override void Exit()
	{
		SceneAdventures.self.CharAnim.delOnComplete -= pop_receive_unit_on_did_hide;
		SplashOverlay.self.OnSplashFull -= on_splash;
		
		BuyPremiumPopUp.Instance.Popup.OnDidHide -= scrollView.ReloadData;
		AEPopup.GetPopUpByID("buy_unit").OnWillShow -= pop_buy_unit_on_will_show;
		
		base.Exit();
	}

	int ItemsCount() 
	{
		return units.Count;
	}
	
	void SetItemAtRow(GameObject item, int index)
	{
		item.GetComponent<MercenariesUIItem>().SetUnit(units[index]);
	}
	
	/// <summary>
	/// Rebuilds the visible list and the tab state for currentTier, skipping units bought this
	/// visit. tiersHaveHidden ends true for each tier that still has a unit left to buy, and that
	/// choice selects the remark text.
	/// </summary>
	void refreshUI()
	{
		units.Clear();
		Dictionary<Tier, bool> tiersHaveHidden = new Dictionary<Tier, bool> {
			{ Tier.MERCENARY_1, false }, 
			{ Tier.MERCENARY_2, false }, 
			{ Tier.MERCENARY_3, false }, 
			{ Tier.MERCENARY_4, false }, 
			{ Tier.MERCENARY_5, false }	
		};

		for(int i = 0; i<unitsAllImutable.Count; i++) {			
			MercenaryInfo mi = unitsAllImutable[i];
			if(newUnitsIDs.Find(delegate(ItemIDCount obj) { return obj.id.Equals(mi.UnitID); }) != null) {
				continue;
			}

			// Marks the unit's tier as still having something to buy, whatever tier is currently
			// shown.
			tiersHaveHidden[mi.Tier] = true;
			
			if(mi.Tier == currentTier) {
				units.Add(mi);
			}
		}

		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier1).Active = true;
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier2).Active = true;
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier3).Active = true;
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier4).Active = true;
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier5).Active = true;

		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier1).Highlighted = (currentTier == Tier.MERCENARY_1);
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier2).Highlighted = (currentTier == Tier.MERCENARY_2);
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier3).Highlighted = (currentTier == Tier.MERCENARY_3);
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier4).Highlighted = (currentTier == Tier.MERCENARY_4);
		MercenariesButton.FindByAction(MercenariesButton.Action.ShowTier5).Highlighted = (currentTier == Tier.MERCENARY_5);
		
		// Jumps back to the first row before reloading, because the list contents have changed.
		scrollView.SetScrollToItem(0);
		scrollView.ReloadData();
		
		switch(currentTier) 
		{
			case Tier.MERCENARY_1: 
				lb_remark.transform.parent.gameObject.SetActive(true);
				lb_remark.text = LocalLang.findTextWithStringId(tiersHaveHidden[currentTier] ? "txt_mercenray_t1_desc" : "txt_mercenray_t_have_all");
				break;
			
			case Tier.MERCENARY_2:
				lb_remark.transform.parent.gameObject.SetActive(true);
				// Tiers 2 to 4 show the have-all text if every unit is bought. Otherwise they show
				// the tier description if the player has reached this tier, or the reach-tier
				// prompt if not.
				lb_remark.text = LocalLang.findTextWithStringId(!tiersHaveHidden[currentTier] ? "txt_mercenray_t_have_all" : (currentTier <= PlayerData.StatusBarInfo.HighestMercTier ? "txt_mercenray_t2_desc" : "txt_mercenray_reach_tier"));
				break;
			
			case Tier.MERCENARY_3:
				lb_remark.transform.parent.gameObject.SetActive(true);
				lb_remark.text = LocalLang.findTextWithStringId(!tiersHaveHidden[currentTier] ? "txt_mercenray_t_have_all" : (currentTier <= PlayerData.StatusBarInfo.HighestMercTier ? "txt_mercenray_t3_desc" : "txt_mercenray_reach_tier"));
				break;
			
			case Tier.MERCENARY_4:
				lb_remark.transform.parent.gameObject.SetActive(true);
				lb_remark.text = LocalLang.findTextWithStringId(!tiersHaveHidden[currentTier] ? "txt_mercenray_t_have_all" : (currentTier <= PlayerData.StatusBarInfo.HighestMercTier ? "txt_mercenray_t4_desc" : "txt_mercenray_reach_tier"));
				break;
			
			case Tier.MERCENARY_5:
				lb_remark.transform.parent.gameObject.SetActive(true);
				lb_remark.text = LocalLang.findTextWithStringId(tiersHaveHidden[currentTier] ? "txt_mercenray_t5_desc" : "txt_mercenray_t_have_all");
				break;
			
			// Tiers outside 1 to 5 hide the remark panel.
			default:
				lb_remark.transform.parent.gameObject.SetActive(false);
				break;
		}
		
		// Skipped when the default case has deactivated the remark's parent.
		if(lb_remark.gameObject.activeInHierarchy) {
			lb_remark.transform.Fade(false, 0, 0, true);
			lb_remark.transform.Fade(true, 0.5f, 0, true);
		}
		
		lastTier = currentTier;
	}
	
	/// <summary>
	/// Called when the splash fully covers the screen, so the swap between the list and the unit
	/// info happens out of view. showUnitInfo, set by ShowUnitInfo, decides the direction.
	/// </summary>
	void on_splash()
	{
		if(showUnitInfo) {
			unitInfoUI.SetActive(true);

			bs.Clear();
			// Stats are built for the selected unit only, so it is shown at index 0.
			bs.Add(BattleHandlerGenerator.self.BattleCalc.calcStatsSingle(SelectedUnit));

			AEUnitInfo.self.gameObject.SetActive(true);
			AEUnitInfo.self.SetUnitsInfo(bs, 0);

			mainUI.SetActive(false);
		} else {
			AEUnitInfo.self.gameObject.SetActive(false);
			unitInfoUI.SetActive(false);

			mainUI.SetActive(true);
		}
	}
	
	/// <summary>
	/// Runs when the receive animation ends: refreshing drops the just-bought unit from the list,
	/// and then the selection is cleared.
	/// </summary>
	void pop_receive_unit_on_did_hide()
	{
		refreshUI();

		SelectedUnit = null;
	}
	
	void pop_buy_unit_on_will_show()
	{
		lb_pop_merc_price.text = (SelectedUnitWithMaxLvl ? SelectedUnit.unitPriceMax : SelectedUnit.unitPrice).ToString();
	}
	
	IEnumerator coUpdateTimer()
	{
		while(timeLeft >= 0) {
			// timeLeft is in milliseconds. Example: 3,725,000 ms gives 3725 s, so h = 1 with 125 s
			// left, then m = 2 and s = 5, shown as 01:02:05 with coloured colons.
			int total = (int) (timeLeft * 0.001f);
			
			int h = Mathf.FloorToInt(total / 3600);
			total -= h * 3600;
			
			int m = Mathf.FloorToInt(total/60);
			total -= m * 60;
			
			int s = total;
			
			lb_timer.text = string.Format("{0}{3}{1}{3}{2}", 
				(h < 10 ? "0" + h : h.ToString()),
				(m < 10 ? "0" + m : m.ToString()),
				(s < 10 ? "0" + s : s.ToString()),
			              "<#ffc000>:</color>");
			
			yield return new WaitForSeconds(1);
			// Counts down one second per tick. The loop ends once timeLeft drops below zero, and
			// then the label is blanked.
			timeLeft -= 1000;
		}
		lb_timer.text = string.Empty;
	}

	/// <summary>
	/// Only sets the flag and starts the splash; on_splash does the actual swap.
	/// </summary>
	public void ShowUnitInfo(bool show)
	{
		showUnitInfo = show;
		SplashOverlay.self.Splash(0.5f);
	}

	public void ButtonClick(MercenariesButton.Action action)
	{
		switch(action) {
			case MercenariesButton.Action.CancelHire:
				AEPopup.GetPopUpByID("buy_unit").Hide();
			break;
			case MercenariesButton.Action.DoHire:
				AEPopup.GetPopUpByID("buy_unit").Hide();
				// Gems are deducted locally here. The server learns of the purchase only through
				// the leave handler's MercenariesSave request.
				AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - (SelectedUnitWithMaxLvl ? SelectedUnit.unitPriceMax : SelectedUnit.unitPrice), false);

				// Queues the ID together with the max-level flag; refreshUI uses this list to hide
				// the unit.
				newUnitsIDs.Add(new ItemIDCount(SelectedUnit.UnitID, 0, SelectedUnitWithMaxLvl));

				PlayerData.PlayerUnits.units.Add(SelectedUnit);

                // When the receive animation completes it calls pop_receive_unit_on_did_hide,
                // which refreshes the list.
                SceneAdventures.self.CharAnim.ShowUnit(SelectedUnit.Skin, true, ReceiveCharAnim.HideMode.Dismiss);

				GoogleAnaliticsComponent.Instance.LogEvent("currency_gems", "spent", SelectedUnit.UnitID, 1);
                break;
			// For tiers 1 and 3 to 8, clicking the tab that is already shown returns without a
			// refresh.
			case MercenariesButton.Action.ShowTier1:
				if(currentTier == Tier.MERCENARY_1)
					return;

				currentTier = Tier.MERCENARY_1;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier2:
				currentTier = Tier.MERCENARY_2;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier3:
				if(currentTier == Tier.MERCENARY_3)
					return;

				currentTier = Tier.MERCENARY_3;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier4:
				if(currentTier == Tier.MERCENARY_4)
					return;

				currentTier = Tier.MERCENARY_4;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier5:
				if(currentTier == Tier.MERCENARY_5)
					return;
				
				currentTier = Tier.MERCENARY_5;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier6:
				if(currentTier == Tier.MERCENARY_6)
					return;
				
				currentTier = Tier.MERCENARY_6;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier7:
				if(currentTier == Tier.MERCENARY_7)
					return;
				
				currentTier = Tier.MERCENARY_7;
				refreshUI();
				break;
			case MercenariesButton.Action.ShowTier8:
				if(currentTier == Tier.MERCENARY_8)
					return;
				
				currentTier = Tier.MERCENARY_8;
				refreshUI();
				break;
		}
	}
}

[System.ComponentModel.TypeConverter(typeof(Saga.Database.JSONTableConverter<Shared_Unique_IDList, Shared_Unique_ID>))]
public class Shared_Unique_IDList : Saga.Database.DbTable<Shared_Unique_ID> {
}

[System.ComponentModel.TypeConverter(typeof(Saga.Database.JSONClassConverter<Shared_Unique_ID>))]
public class Shared_Unique_ID : Saga.Database.DbBase
{
	/// <summary>
	/// The Db attributes bind the JSON keys cid and uid to these properties.
	/// </summary>
	[Saga.Database.Db("cid")]
	public string sharedID  { get; set; }
	
	[Saga.Database.Db("uid")]
	public string uniqueID  { get; set; }
}
