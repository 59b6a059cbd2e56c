/*
 * Runs the tavern screen, where the player moves units between a squad and a roster. On Enter it
 * requests player data and splits the units into squad (nonzero Slot) and roster. It snapshots the
 * squad slots and fills the squad widgets and a scroll list of the sorted roster. Swaps change the
 * two lists and the slot values in memory. Leaving compares the squad against the snapshot and,
 * only on a difference, pushes a squad update and queues a party-update request. Unit details are
 * toggled in and out each time the splash overlay reaches full, tracked by showUnitInfo.
 */
using UnityEngine;
using System;
using Saga;
using AE;
using Saga.Common;
using Saga.Database.Entities;
using System.Collections.Generic;

using TMPro;

using R = global::R;

public class SceneTavern : Chamber {

	public AEScrollViewHandler scrollUnits;

	public TextMeshPro lb_filter_view;
	public TextMeshPro lb_placeholder;

	public AEUnitInfoBox unitInfoBox;

	public GameObject main;
	public GameObject top_unit_info;

	public TavernUnitUI[] squadUI;

	/// <summary>
	/// Holds the squad slot for each unit id as loaded on Enter. Leaving the scene compares the
	/// current squad against it to decide whether anything must be saved.
	/// </summary>
	Dictionary<string, Slots> iniUnits = new Dictionary<string, Slots>();

	public static SceneTavern self;

	private bool showUnitInfo = false;

	private UnitInfoList nonsquad = new UnitInfoList();
	private UnitInfoList nonsquad_filtered = new UnitInfoList();
	private UnitInfoList squad = new UnitInfoList();

	private Filter filter;

	/// <summary>
	/// SwapDo reads this pair. Swap sets both, and ReplaceDo runs SwapDo with whatever pair they
	/// last held.
	/// </summary>
	private UnitInfo squadUnit;
	private UnitInfo rosterUnit;

	protected override void Awake ()
	{
		base.Awake ();
		self = this;
	}

	protected override void Start()
	{
		base.Start ();
		// The scroll view pulls its row count and row contents through these delegates, so it
		// reads nonsquad_filtered whenever ReloadData runs.
		scrollUnits.del_ItemsCount = ItemsCount;
		scrollUnits.del_SetItemAtRow = SetItemsAtRow;
	}

	protected override void Enter()
	{
		// Clearing first keeps a later Enter from duplicating units, since iniUnits.Add throws on
		// a unit id already present.
		iniUnits.Clear ();
		squad.Clear ();
		nonsquad.Clear ();
		nonsquad_filtered.Clear ();

		showUnitInfo = false;
		filter = Filter.LevelDown;
		UpdateFilterText ();

		main.SetActive (true);
		top_unit_info.SetActive (false);
		TavernUnitUI.Selected = 0;

		SplashOverlay.self.OnSplashFull += this.splash_change;

		lb_placeholder.gameObject.SetActive (true);
		this.unitInfoBox.gameObject.SetActive (false);
		AEUnitInfo.self.gameObject.SetActive (false);

		// This is the back-button handler. While unit info is open, a press only splashes, which
		// flips back to the main view through splash_change, instead of leaving.
		AETopMenu.OnLeaveSceneDelegated = () => {
			if (showUnitInfo) {
				SplashOverlay.self.Splash (0.5f);
				return;
			}

			// Dictionary.Add throws if two squad entries share a UnitID.
			Dictionary<string, Slots> squadSlots = new Dictionary<string, Slots>();
			for (int i = 0; i < squad.Count; i++)
				squadSlots.Add( squad[i].UnitID, squad[i].Slot );

			// A change is a different squad size, or any loaded unit that is missing or sits on
			// another slot. For example, the same three units with two slots exchanged still
			// counts as a change.
			bool hasChanges = false;
			if( squadSlots.Count != iniUnits.Count )
				hasChanges = true;
			else
				foreach ( KeyValuePair<string, Slots> pair in iniUnits )
					if( !squadSlots.ContainsKey(pair.Key) || squadSlots[pair.Key] != pair.Value )
				{
					hasChanges = true;
					break;
				}

			if( hasChanges )
			{
				UnitRefList unitRefList = new UnitRefList();
				foreach ( KeyValuePair<string, Slots> pair in squadSlots)
				{
					UnitRef unit = new UnitRef();
					unit.unitID = pair.Key;
					unit.Slot = pair.Value;
					unitRefList.Add(unit);
				}
				AE.PlayerData.Tavern_SquadUpdate (unitRefList);

				UnifiedRequest.Instance.AppendRequest (RequestMode.TavernUpdateParty);
				UnifiedRequest.Instance.AppendInputField (InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
				UnifiedRequest.Instance.AppendInputField (InputParam.SquadSlots, unitRefList);

				// Local squad data is updated in either case. The request is sent only when going
				// back to Adventures, and then the level loads after the response. Otherwise the
				// request stays appended and the level loads at once.
				if( Utils.BackScene().Equals("Adventures") )
				{
					UnifiedRequest.Instance.Send ((DBOutput data) => {
						Utils.LoadLastLevel ();
					});
				}
				else
					Utils.LoadLastLevel ();
			}
			else
				Utils.LoadLastLevel ();
		};	

		// Everything below runs inside the Send response. The lists are filled, base.Enter runs
		// and finilize is called only once that response arrives.
		AETopMenu.self.RequestData (( AE.voidEmpty finilize) => {
			UnifiedRequest.Instance.Send ((DBOutput data) => {
				InventoryItemInfoList inventory_items = AE.PlayerData.Inventory.items;
				AEUnitInfo.self.SetEquipItems(inventory_items);

				RequestPlayerUnits.PlayerUnitsResult playerUnits = AE.PlayerData.PlayerUnits;
				Utils.SetUnitsEquipment(playerUnits.units, inventory_items);

				foreach (UnitInfo unit in playerUnits.units){
					Utils.print("unit.Slot : "+unit.Slot);
					// Slot 0 means the unit is not in the squad. Any other value puts the unit in
					// the squad and in the snapshot.
					if ((int)unit.Slot != 0) {
						squad.Add (unit);
						iniUnits.Add (unit.UnitID, unit.Slot);
					}
					else
						nonsquad.Add (unit);
				}

				// The drag-and-drop tooltip appears the first time the roster is non-empty. The
				// stored flag stops it from showing again.
				if (nonsquad.Count != 0 && !UserPrefs.GetBoolWithKey (UserPrefsKey.key_tooltip_tavern_dnd)) {
						TutorialBehaviour.self.ShowTavernTooltip ();
						UserPrefs.SetBoolWithKey (UserPrefsKey.key_tooltip_tavern_dnd, true);
				}

				this.RefreshSquad ();
				apply_filters_and_show ();

				base.Enter ();

				// Slot 1 is clicked so that a squad slot starts out selected.
				TavernUnitUI.FindByIndex(1).PerformClick();

				finilize ();
			});
		});
	}

	protected override void Exit()
	{
		SplashOverlay.self.OnSplashFull -= this.splash_change;
		NewSeekerManager.Instance.Clear ();
		base.Exit ();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		self = null;
	}


	/// <summary>
	/// Copies the roster into nonsquad_filtered, sorts the copy by the current filter and reloads
	/// the scroll view. nonsquad keeps its own order, which SwapDo uses when reinserting by index.
	/// </summary>
	void apply_filters_and_show()
	{
		nonsquad_filtered.Clear ();
		foreach (UnitInfo unit in nonsquad)
			nonsquad_filtered.Add (unit);

		// TierDown sorts by rising tier value and TierUp by falling tier value. Equal tiers
		// compare as 0.
		if (filter == Filter.TierDown || filter == Filter.TierUp)
			nonsquad_filtered.Sort (
				delegate(UnitInfo x, UnitInfo y) {
					int xTier = (int)x.Tier;
					int yTier = (int)y.Tier;

					if (xTier < yTier)
						return (filter == Filter.TierDown) ? -1 : 1;
					if (xTier > yTier)
						return (filter == Filter.TierDown) ? 1 : -1;

					return 0;
				}
			);

		// Both level filters keep tiers rising. Within a tier, LevelDown puts the higher level
		// first and LevelUp the lower, so levels 3 and 7 come out as 7, 3 under LevelDown.
		if (filter == Filter.LevelDown || filter == Filter.LevelUp)
			nonsquad_filtered.Sort (
				delegate(UnitInfo x, UnitInfo y) {
					if (x.Tier == y.Tier) {
						if (x.Level < y.Level)
							return (filter != Filter.LevelDown) ? -1 : 1;
						if (x.Level > y.Level)
							return (filter != Filter.LevelDown) ? 1 : -1;
						return 0;
					}
					return ((int)x.Tier).CompareTo ((int)y.Tier);
				}
			);

		this.scrollUnits.ReloadData ();
	}

	private enum Filter
	{
		LevelDown,
		LevelUp,
		TierDown,
		TierUp
	}

	/// <summary>
	/// This runs at the overlay's full-screen moment, so the view change is hidden behind the
	/// splash. Each call flips between the single-unit info view and the main view.
	/// </summary>
	void splash_change ()
	{
		showUnitInfo = !showUnitInfo;

		if (showUnitInfo) {
			// Only the unit stored by ShowUnitInfo is shown, as index 0 of a one-entry slot list.
			BattleSlots slots = new BattleSlots ();
			slots.Add (unitInfo);
			AEUnitInfo.self.SetUnitsInfo (slots, 0);

			AEUnitInfo.self.gameObject.SetActive(true);
			AEUnitInfo.self.ShowUnitAtIndex(0);
			main.SetActive (false);
			top_unit_info.SetActive (true);
		} else {
			AEUnitInfo.self.gameObject.SetActive(false);
			main.SetActive (true);
			top_unit_info.SetActive (false);
		}
	}

	void RefreshSquad()
	{
		// Widget i shows squad[i] with the 1-based index i+1, and widgets past the squad count get
		// null. For example, with 2 units and 4 widgets, widgets 3 and 4 are empty.
		for ( int i = 0; i < squadUI.Length; i++)
			squadUI[i].SetUnit (i < squad.Count ? squad[i] : null, i+1);
	}

	void UpdateFilterText()
	{
		switch (filter) {
		case Filter.LevelDown:	break;
		case Filter.LevelUp:	break;
		case Filter.TierDown:	break;
		case Filter.TierUp:		break;
		}
	}

	int ItemsCount ()
	{
		return nonsquad_filtered.Count;
	}

	void SetItemsAtRow (GameObject obj, int index)
	{
		TavernUnitUI unitUI = obj.GetComponent<TavernUnitUI> ();
		// Rows get a 1-based index that is positive for squad widgets and negative for roster
		// widgets, so roster row 0 gets -1.
		unitUI.SetUnit (index < nonsquad_filtered.Count ? nonsquad_filtered [index] : null, unitUI.squadMember ? index+1 : -(index+1));
	}

	public void ButtonClick( TavernButton.Action action )
	{
		switch (action) {
		case TavernButton.Action.UnitInfo:
			this.ShowUnitInfo (unitInfoBox.unit);
			break;
		case TavernButton.Action.FilterNext:
			// Cycles through the four filters in declaration order, wrapping TierUp (3) back to
			// LevelDown (0).
			filter = (Filter)(((int)filter + 1) % System.Enum.GetValues(typeof(Filter)).Length);
			this.UpdateFilterText ();
			apply_filters_and_show ();
			break;
		case TavernButton.Action.ReplaceCancel:
			AEPopup.GetPopUpByID ("tvrn_replace").Hide ();
			break;
		case TavernButton.Action.ReplaceDo:
			// SwapDo is hooked to the popup's hide, so the swap runs once the popup has closed,
			// using the stored squadUnit and rosterUnit.
			AEPopup.GetPopUpByID ("tvrn_replace").OnDidHide += this.SwapDo;
			AEPopup.GetPopUpByID ("tvrn_replace").Hide ();
			break;
		}
	}

	BattleSlotBase unitInfo;

	/// <summary>
	/// The unit is stored first because splash_change reads it when the overlay becomes full.
	/// </summary>
	public void ShowUnitInfo( BattleSlotBase unit )
	{
		this.unitInfo = unit;

		SplashOverlay.self.Splash (0.5f);
	}

	public void Swap( UnitInfo squadUnit, UnitInfo rosterUnit )
	{
		this.squadUnit = squadUnit;
		this.rosterUnit = rosterUnit;
		SwapDo();
	}

	void SwapDo()
	{

		Utils.print ("squadUnit : "+squadUnit);
		Utils.print ("rosterUnit : "+rosterUnit);

		// Positions are taken before removal so the swapped units go back into the same positions
		// in each list.
		int r_index = this.nonsquad.IndexOf (rosterUnit);
		int s_index = this.squad.IndexOf (squadUnit);

		Utils.print ("roster unit index : " + r_index + "squad unit index : " + s_index);

		if (r_index >= 0 && s_index >= 0) {
			// When both units are found, the roster unit takes the squad unit's slot and the squad
			// unit gets slot 0. Each unit then takes the other's list position.
			rosterUnit.Slot = squadUnit.Slot;
			squadUnit.Slot = 0;
			squad.Remove (squadUnit);
			nonsquad.Remove (rosterUnit);
			squad.Insert (s_index, rosterUnit);
			nonsquad.Insert (r_index, squadUnit);
		} else if (s_index < 0) {
			nonsquad.Remove (rosterUnit);
			// When the squad unit is not found, the roster unit joins at the first unused slot.
			// The search tries Front, then keeps doubling the value; if Front is taken, it moves
			// on to twice Front.
			Slots free = Slots.Front;
			while (squad.Exists (u => u.Slot == free))
				free = (Slots)((int)free << 1);
			rosterUnit.Slot = free;
			squad.Add(rosterUnit);
		} else { // s_index >= 0 && r_index < 0
			Utils.print ("Can't exclude unit from squad! Replace only!");
		}

		this.RefreshSquad ();
		apply_filters_and_show ();
		// Clicking a different squad index and then the original re-selects the original slot
		// after the lists changed. (s+1)%4+1 never equals s for s from 1 to 4: 2 gives 4 and 4
		// gives 2.
		int s = TavernUnitUI.Selected;
		TavernUnitUI.FindByIndex ((TavernUnitUI.Selected + 1) % 4 + 1).PerformClick ();
		TavernUnitUI.FindByIndex (s).PerformClick ();
	}
}
