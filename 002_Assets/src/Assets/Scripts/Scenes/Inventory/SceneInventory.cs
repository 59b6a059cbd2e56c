/*
 * Scene controller for the inventory. On Enter it resets the pending changes and asks the top menu
 * to load data. The response fills the item and unit assemblers and runs first-visit tooltips.
 * During the visit, sells, breaks, item uses and equipment swaps only change local UI and the
 * lists kept here. When the player leaves, OnLeaveSceneDelegated appends one request per kind of
 * pending change and then loads the previous level.
 */
using UnityEngine;
using System.Collections;
using System.Timers;
using System.Collections.Generic;
using AE;
using Saga;
using Saga.Common;
using Saga.Database.Entities;

public class SceneInventory : Chamber {
	public static SceneInventory self;

	public GameObject squad;
	public GameObject squad_bg;
	public GameObject item_info;
	public InventoryCollectionItemInfo item_collection;

	public InventoryItemInfoBox itemInfoBox;
	public AEUnitInfoBox unitInfoBox;

	[HideInInspector]
	public Dictionary< string, int > usedItems = new Dictionary< string, int >();

	[HideInInspector]
	public ItemIDCountList breakItems = new ItemIDCountList();

	[HideInInspector]
	public bool hasUsedItem;

	[HideInInspector]
	public InventoryButton.Action itemsCategory = InventoryButton.Action.ShowItemsCategory1;

	private InventoryItemSellInfoList soldItems = new InventoryItemSellInfoList();
	/// <summary>
	/// Holds the squad's equipment as it was on load and is compared with the final state on leave;
	/// null until the data response arrives.
	/// </summary>
	private InventoryToogleEquipedItems equipToogleItems;

	protected override void Awake() {
		base.Awake();
		self = this;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		self = null;
	}

	/// <summary>
	/// base.Enter is not called here; it runs later inside the data response in requestTopMenuData.
	/// </summary>
	protected override void Enter() {
		usedItems.Clear();
		breakItems.Clear();
		itemsCategory = InventoryButton.Action.ShowItemsCategory1;

		soldItems = new InventoryItemSellInfoList();
		equipToogleItems = null;

		InventoryItemAssambler.self.Clear();
		InventoryUnitAssambler.self.Clear();

		item_collection.gameObject.SetActive( false );
		unitInfoBox.Hide();

		// Registered before the data request, so leaving the scene always flushes the pending
		// changes.
		AETopMenu.OnLeaveSceneDelegated = OnLeaveSceneDelegated;
		AETopMenu.self.RequestData( requestTopMenuData );
	}

	protected override void Exit() {
		InventoryButton.GetButtonByAction( InventoryButton.Action.ShowItemsCategory1 ).PerformClick();
		NewEquipmentManager.Instance.Clear();
		base.Exit();
	}

	/// <summary>
	/// The response callback runs base.Enter, gives each unit its equipment from the inventory,
	/// takes the starting equipment snapshot, then fills both assemblers. finilize runs before the
	/// unit info button is clicked, and tooltips wait 0.1 s more.
	/// </summary>
	private void requestTopMenuData( voidEmpty finilize ) {
		UnifiedRequest.Instance.Send( ( DBOutput data ) => {
			base.Enter();
			var invRes = PlayerData.Inventory;
			var units = PlayerData.Squad.units;

			Utils.SetUnitsEquipment( units, invRes.items );

			equipToogleItems = new InventoryToogleEquipedItems ();
			equipToogleItems.GetInitial ( units );

			InventoryItemAssambler.self.SetItems( invRes );
			InventoryUnitAssambler.self.SetUnitsAndBattleSlots( PlayerData.Squad );

			finilize();

			InventoryButton.GetButtonByAction( InventoryButton.Action.ShowUnitInfo ).PerformClick();

			TweenEngine.Instance.InvokeDelayed( () => {

				// Tooltip Sell & Break Item
				if ( !UserPrefs.GetBoolWithKey ( UserPrefsKey.key_tooltip_sellbreak ) ) {
					// The sell/break tooltip needs at least two Item-type entries. The pref is
					// only set when the first item is not common, so a common first item leaves
					// the tooltip pending for a later visit.
					var items = invRes.items.FindAll( obj => obj.itemType == RewardItemType.Item );
					if ( items.Count >= 2 ) {
						InventoryItemUI.FindByIndex ( 0 ).PerformClick ();
						if ( InventoryItemUI.FindByIndex ( 0 ).Item.rarity != Rarity.COMMON )
						{
							UserPrefs.SetBoolWithKey ( UserPrefsKey.key_tooltip_sellbreak, true );
							TutorialBehaviour.self.ShowSellBreakToolTip ( self.itemInfoBox.transform );
						}
					}
				}

				// Tooltip Equip Item
				StartCoroutine(coTooltipEquip(invRes, units));

				return false;
			}, 0.1f );
		});
	}

	/// <summary>
	/// Compares the snapshot with the party's current equipment. A request is appended only when
	/// something changed, and only for lists that are not empty. It ends by calling
	/// Utils.LoadLastLevel either way.
	/// </summary>
	private void ToogleEquiped() {
		equipToogleItems.GetFinal ( InventoryUnitAssambler.self.party.units );
		equipToogleItems.PrepareLists ();
		if ( equipToogleItems.EquipItems.Count != 0 || equipToogleItems.UnequipItems.Count != 0 ) {
			UnifiedRequest.Instance.AppendRequest ( RequestMode.ToogleItemsEquiped );
			if ( equipToogleItems.EquipItems.Count != 0 ) {
				UnifiedRequest.Instance.AppendInputField ( InputParam.EquipedItems, equipToogleItems.EquipItems );
			}
			if ( equipToogleItems.UnequipItems.Count != 0 ) {
				UnifiedRequest.Instance.AppendInputField ( InputParam.UnequipedItems, equipToogleItems.UnequipItems );
			}
			Utils.LoadLastLevel ();
		} else {
			Utils.LoadLastLevel ();
		}
	}

	private void OnUsedItem( voidEmpty finilize ) {
	}

	private void SellItems() {
		if ( soldItems.Count != 0 ) {
			UnifiedRequest.Instance.AppendRequest ( RequestMode.SellItems );
			UnifiedRequest.Instance.AppendInputField ( InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString () );
			UnifiedRequest.Instance.AppendInputField ( InputParam.SellItems, Utils.GetSoldItems ( soldItems ) );
		}
	}

	private void BreakItems() {
		if ( breakItems.Count != 0 ) {
			UnifiedRequest.Instance.AppendRequest ( RequestMode.BreakItems );
			UnifiedRequest.Instance.AppendInputField ( InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString () );
			UnifiedRequest.Instance.AppendInputField ( InputParam.BreakItems, breakItems );
			// After the break request completes, break essence ids in PlayerData are refreshed
			// from the response.
			UnifiedRequest.Instance.OnComplete ( data => {
				PlayerData.Inventory_RefreshBreakEssencesID ( data.BreakItem );
			});
		}
	}

	private void UseItems() {
		if ( usedItems.Count != 0 ) {
			NotifyBattleData model = new NotifyBattleData ();
			model.PlayerId = PlayerInfo.sharedInstance.playerId.ToString ();
			// Current unit stats are taken from the battle calculator's slots and sent with the
			// used items.
			model.Units = RequestTempleUpdateUnitStats.CreateNotifyBattleUnitDataList ( BattleHandlerGenerator.self.BattleCalc.Slots );
			ItemRefList itemRefList = new ItemRefList ();
			foreach ( KeyValuePair< string, int > pair in usedItems )
				itemRefList.Add ( new ItemRef ( pair.Key, pair.Value ) );
			model.ItemsUsed = itemRefList;
			UnifiedRequest.Instance.AppendRequest ( RequestMode.UseItems );
			UnifiedRequest.Instance.AppendInputField ( InputParam.NotifyBattleData, model );
		}
	}

	/// <summary>
	/// Equip toggling runs last because it ends by calling Utils.LoadLastLevel; the sell, break and
	/// use requests must already be appended by then.
	/// </summary>
	private void OnLeaveSceneDelegated() {
		SellItems ();
		BreakItems ();
		UseItems ();
		ToogleEquiped ();
	}

	/// <summary>
	/// Picks the equip type of the first Item-type inventory entry and the first unit with an
	/// equipped entry of that type. It scrolls the squad to CurrentMagnetizedRow + that index,
	/// waits 0.1 s, then selects the first item. If no unit matches (index -1), the pref stays
	/// unset.
	/// </summary>
	IEnumerator coTooltipEquip (RequestPlayerInventory.PlayerInventoryResult invRes, UnitInfoList units)
	{
		if ( !UserPrefs.GetBoolWithKey ( UserPrefsKey.key_tooltip_equip ) ) {
			var items = invRes.items.FindAll( obj => obj.itemType == RewardItemType.Item );
			if ( items.Count >= 1 ) {
				EquippmentType et = invRes.items.Find( obj => obj.itemType == RewardItemType.Item ).equippmentInfo.equippmentType;
				int index = units.FindIndex( obj => {
					for ( int i = 0; i < obj.EquippedItems.Count; i ++ ) {
						if ( obj.EquippedItems[ i ].equippmentType == et ) {
							return true;
						}
					}
					return false;
				});
				Utils.print ("index : " + index + ", CurrentMagnetizedRow : " + InventoryUnitAssambler.self.scrollSquad.CurrentMagnetizedRow);
				if ( index != -1 ) {

					InventoryUnitAssambler.self.scrollSquad.SetScrollToItem ( InventoryUnitAssambler.self.scrollSquad.CurrentMagnetizedRow + index );
					yield return new WaitForSeconds(0.1f);

					InventoryItemUI.FindByIndex ( 0 ).PerformClick ();
					UserPrefs.SetBoolWithKey ( UserPrefsKey.key_tooltip_equip, true );
					TutorialBehaviour.self.ShowEquipItemToolTip ( transform );
				}
			}
		}
	}

	/// <summary>
	/// Clears the current unit's slot glow, records the category, shows it scrolled to the top, and
	/// auto-selects the first item.
	/// </summary>
	private void switch_category( InventoryButton.Action category ) {
		InventoryUnitUI.FindByIndex( InventoryUnitAssambler.self.CurrentIndex ).ToogleVisibleEquipableSlots ( false );
		itemsCategory = category;
		InventoryItemAssambler.self.ShowCategory( itemsCategory );
		InventoryItemAssambler.self.scrollView.SetScrollPosition( 0 );
		InventoryItemUI.FindByIndex( 0 ).AutoSelect();
	}

	/// <summary>
	/// Because switch_category stores the category, clicking the category already shown does
	/// nothing.
	/// </summary>
	public void ButtonClick( InventoryButton.Action action ) {
		// Avoid call Twice on same click
		if ( itemsCategory == action ) return;

		switch ( action ) {
		case InventoryButton.Action.LeaveScene: // Leave Scene
			break;
		case InventoryButton.Action.SellItem: // Sale Selected Item
			InventorySellPopUp.self.ShowItem( self.itemInfoBox.GetCurrentItem() );
			break;
		case InventoryButton.Action.ShowItemsCategory1: // Filter - All
			switch_category( action );

			// swicth back to default state
			if ( item_collection.gameObject.activeSelf ) {
				squad.SetActive( true );
				squad_bg.SetActive( true );
				item_info.SetActive( true );
				item_collection.Hide();
			}

			break;
		case InventoryButton.Action.ShowItemsCategory2: // Filter - Items
			switch_category( action );

			// swicth back to default state
			if ( item_collection.gameObject.activeSelf ) {
				squad.SetActive( true );
				squad_bg.SetActive( true );
				item_info.SetActive( true );
				item_collection.Hide();
			}

			break;
		// Unlike the other categories, this one hides the squad, its background and the item info.
		case InventoryButton.Action.ShowItemsCategory3: // Filter - Materials
			switch_category( action );

			// set view to collection page
			squad.SetActive( false );
			squad_bg.SetActive( false );
			item_info.SetActive( false );

			break;
		case InventoryButton.Action.ShowItemsCategory4: // Filter - Chests
			switch_category( action );

			// swicth back to default state
			if ( item_collection.gameObject.activeSelf ) {
				squad.SetActive( true );
				squad_bg.SetActive( true );
				item_info.SetActive( true );
				item_collection.Hide();
			}
			break;
		case InventoryButton.Action.UnitNext:
			InventoryUnitAssambler.self.ShowUnit( false );
			break;
		case InventoryButton.Action.UnitPrevious:
			InventoryUnitAssambler.self.ShowUnit( true );
			break;
		case InventoryButton.Action.BreakItem: // Break Item
			InventoryBreakPopUp.self.ShowItem( self.itemInfoBox.GetCurrentItem() );
			break;
		case InventoryButton.Action.UseItem: // Use Item
			InventoryUsePopUp.self.ShowItem( self.itemInfoBox.GetCurrentItem() );
			break;
		case InventoryButton.Action.ShowUnitInfo: // Show unit info
			// Clears glow and both selection indices (-1 means none) before showing the unit's
			// stats.
			InventoryUnitUI.FindByIndex( InventoryUnitAssambler.self.CurrentIndex ).ToogleVisibleEquipableSlots( false );
			InventoryItemUI.SelectedIndex = -1;
			InventoryUnitSlot.SelectedIndex = -1;
			ShowCurrentUnitInfo();
			break;
		case InventoryButton.Action.ShowUnitInfoDesc: // Show unit info with desc
			InventoryUnitUI.FindByIndex( InventoryUnitAssambler.self.CurrentIndex ).ToogleVisibleEquipableSlots( false );
			InventoryItemUI.SelectedIndex = -1;
			InventoryUnitSlot.SelectedIndex = -1;
			ShowCurrentUnitInfo( true );
			break;
		case InventoryButton.Action.ShowUnitSkin: // Show Unit Skin
			PopupCharFullSkin.self.ShowCharSkin( InventoryUnitUI.FindByIndex( InventoryUnitAssambler.self.CurrentIndex ).UnitInfo.Skin );
			break;
		}
	}

	public void ShowCurrentUnitInfo( bool showDesc = false ) {
		// Finds the battle slot whose entity UnitID equals the current unit's, then hides the item
		// info box.
		if ( InventoryUnitAssambler.self.party == null ) return;

		unitInfoBox.ShowInfo( BattleHandlerGenerator.self.BattleCalc.Slots.Find( obj => obj.Entity.UnitID.Equals( InventoryUnitAssambler.self.CurrentUnit.UnitID ) ), showDesc );
		self.itemInfoBox.Hide();
	}

	/// <summary>
	/// Selling is only recorded here and sent on leave. Repeat sales of one id are added to the
	/// existing entry, and the analytics event is only logged for the first sale of that id.
	/// Currency is coins when costCoins is non-zero, otherwise gems: 3 items at 50 coins add 150
	/// gold.
	/// </summary>
	public void SellSelectedItem( int itemsCount ) {
		var sellItem = self.itemInfoBox.GetCurrentItem();
		var itemSellInfo = soldItems.Find( obj => obj.itemId.ToString().Equals( sellItem.Id.ToString() ) );
		if ( itemSellInfo == null )  {
			soldItems.Add( new InventoryItemSellInfo( ( string ) sellItem.Id, itemsCount, false ) );
			GoogleAnaliticsComponent.Instance.LogEvent ( "currency_gems", "given", sellItem.itemID, itemsCount * sellItem.costGems );
		} else {
			itemSellInfo.count += itemsCount;
		}

		if ( sellItem.costCoins != 0 ) {
			AETopMenuGold.self.UpdateGold ( AETopMenuGold.self.Gold + ( itemsCount * sellItem.costCoins ), true );
		} else {
			AETopMenuGems.self.UpdateGems ( AETopMenuGems.self.Gems + ( itemsCount * sellItem.costGems ), true );
		}

		// remove from inventoryitemassembler
		InventoryItemInfo itemInfo = InventoryItemAssambler.self.FindItemByID( ( string ) sellItem.Id );
		itemInfo.itemCount -= itemsCount;

		// reset
		self.itemInfoBox.UnequipSellOrBreakItem();

		// remove from unitslot assempler
		UnequipItem( InventoryUnitSlot.FindByItemID( ( string ) sellItem.Id ) );

		InventoryItemAssambler.self.Refresh();

		// Selection and the info box are cleared 0.1 s later.
		TweenEngine.Instance.InvokeDelayed ( () => {
			InventoryItemUI.SelectedIndex = -1;
			self.itemInfoBox.Clear();
			return false;
		}, 0.1f );
	}

	public void EquipItem( InventoryItemUI itemUI, InventoryUnitSlot unitSlot ) {
		if ( itemUI == null || unitSlot == null ) return;

		// Items only go into slots of the same EquipType. On a mismatch nothing is equipped, but
		// glow is cleared, stats recalculated and the sound still plays.
		if ( itemUI.EquipType == unitSlot.EquipType ) {
			if ( unitSlot.HasItem ) {
				// The old item id is read before the slot is emptied, so that item can be returned
				// to the item assembler.
				string oldId = ( string ) unitSlot.EquipmentInfo.ItemID;

				unitSlot.UnEquipItem();

				InventoryItemAssambler.self.UnequipItem( oldId );

				unitSlot.EquipItem( itemUI.Item );
				InventoryItemAssambler.self.EquipItem( ( string ) itemUI.Item.Id );

				GoogleAnaliticsComponent.Instance.LogEvent( "equipment_dress", itemUI.Item.itemID, unitSlot.UnitItem.UnitInfo.CharacterID, 0 );

				InventoryUnitSlot.SelectedIndex = -1;
				InventoryItemAssambler.self.Refresh();
				InventoryItemUI.SelectedIndex = -1;
			} else {
				GoogleAnaliticsComponent.Instance.LogEvent( "equipment_dress", itemUI.Item.itemID, unitSlot.UnitItem.UnitInfo.CharacterID, 0 );

				unitSlot.EquipItem( itemUI.Item );
				InventoryUnitSlot.SelectedIndex = -1;
				InventoryItemUI.SelectedIndex = -1;

				InventoryItemAssambler.self.EquipItem( ( string ) itemUI.Item.Id );
				InventoryItemAssambler.self.Refresh();
			}
		}

		// With visible false, every slot's glow is turned off whatever the type.
		InventoryUnitUI.FindByIndex( InventoryUnitAssambler.self.CurrentIndex ).ToogleVisibleEquipableSlots( false, itemUI.EquipType );
		InventoryUnitAssambler.self.RecalcStats();

		ShowCurrentUnitInfo();
		AESoundManager.Instance.PlaySFX( "inv_equip" );
	}

	public void UnequipItem( InventoryUnitSlot unitSlot ) {
		if ( unitSlot == null ) return;

		// The id is read first, because the slot is emptied on the next lines and the item
		// assembler needs the id to take the item back.
		string oldId = ( string ) unitSlot.EquipmentInfo.ItemID;

		InventoryItemUI.SelectedIndex = -1;
		unitSlot.UnEquipItem();

		InventoryItemAssambler.self.UnequipItem( oldId );

		InventoryItemAssambler.self.Refresh();

		InventoryUnitAssambler.self.RecalcStats();

		ShowCurrentUnitInfo();

		AESoundManager.Instance.PlaySFX("inv_unequip");
	}
}
