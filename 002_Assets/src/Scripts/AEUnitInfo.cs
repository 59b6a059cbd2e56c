/*
 * Drives the unit-info popup: a looping scroll list of units, a stats box, an item box, and tabs
 * for skills, perks and effects. SetUnitsInfo loads a BattleSlots list and scrolls to a virtual
 * row. When the squad scroll settles, ShowUnitInfoAfterScroll maps that row back to a real unit
 * and refreshes the box, the effect list, which tab buttons are active and the three skill rows.
 * The perk and effect scroll views pull their rows through delegates wired in Start, which read
 * currentUnit and the filtered effects list. AEUnitInfoButton clicks reach ButtonClick through the
 * static self, and ButtonClick records the active tab in tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Saga.Database;

public class AEUnitInfo : MonoBehaviour {
  /// <summary>
  /// Set in Awake and cleared in OnDestroy; buttons reach the popup through it, and a second
  /// instance would overwrite it.
  /// </summary>
  public static AEUnitInfo self = null;

  public Transform      top_panel;
  public TMPro.TextMeshPro      top_lb_title;
  public tk2dBaseSprite top_icon;

  public Transform            root;
  public AEUnitInfoList       unitListHandler;
  public AEUnitInfoBox        infoBoxUnit;
  public InventoryItemInfoBox infoBoxItem;

  public SpriteRenderer   skill0_icon;
  public TMPro.TextMeshPro  skill0_title;
  public TMPro.TextMeshPro  skill0_desc;
  public Transform        skill0_pos;

  public SpriteRenderer   skill1_icon;
  public TMPro.TextMeshPro  skill1_title;
  public TMPro.TextMeshPro  skill1_desc;
  public Transform        skill1_pos;

  public SpriteRenderer   skill2_icon;
  public TMPro.TextMeshPro  skill2_title;
  public TMPro.TextMeshPro  skill2_desc;
  public Transform        skill2_pos;

  public GameObject        fperks;
  public GameObject        feffects;
  public GameObject        fskills;
  public AEScrollViewHandler scrollPerks;
  public AEScrollViewHandler scrollEffects;

  /// <summary>
  /// Starts as NextUnit, which is not a tab, so the first ShowSkills request passes the equality
  /// check in ButtonClick; that first switch also unhighlights the NextUnit button.
  /// </summary>
  AEUnitInfoButton.Action  tab = AEUnitInfoButton.Action.NextUnit;
  BattleSlotBase           currentUnit;
  /// <summary>
  /// Holds only those effects of the current unit that AE.Utils.WillShowEffect accepts; GetEffects
  /// rebuilds it, and the effects scroll delegates read it.
  /// </summary>
  EffectList               effects = new EffectList();

  public InventoryItemInfoList itemsEquipment = new InventoryItemInfoList();
  BattleSlots units;
  int         unitIndex;
  /// <summary>
  /// 100 when there is more than one unit, otherwise 1; it stretches the list into a large virtual
  /// range so the squad scroll can loop, and rows map back to units by modulo units.Count.
  /// </summary>
  public static int         unitsAmplifier;
  static Dictionary<string, int> aac;

  void Awake() {
    self = this;
  }

  /// <summary>
  /// The popup starts hidden, and the rest of this method still runs after the deactivation, so the
  /// scroll views are wired to this object's count and row callbacks.
  /// </summary>
  void Start() {
    gameObject.SetActive( false );

    scrollPerks.del_ItemsCount = PItemsCount;
    scrollPerks.del_SetItemAtRow = PSetItemAtRow;

    scrollEffects.del_ItemsCount = EItemsCount;
    scrollEffects.del_SetItemAtRow = ESetItemAtRow;

    unitListHandler.scrollSquad.del_MagnetizedAtRow = ShowUnitInfoAfterScroll;
  }

  void OnDestroy() {
    self = null;
    scrollPerks.del_ItemsCount = null;
    scrollPerks.del_SetItemAtRow = null;

    scrollEffects.del_ItemsCount = null;
    scrollEffects.del_SetItemAtRow = null;
  }

  int PItemsCount() {
    // Returns 0 before any unit is set, so an early reload shows an empty list.
    return currentUnit == null ? 0 : currentUnit.Entity.Perks.Count;
  }

  void PSetItemAtRow(GameObject obj,int index) {
    obj.GetComponent<AEUnitInfoPerksUI>().SetItem(currentUnit.Entity.Perks[index]);    
  }

  int EItemsCount() {
    return effects.Count;
  }

  void ESetItemAtRow(GameObject obj, int index) {
    obj.GetComponent<AEUnitInfoEffectsUI>().SetItem(effects[index]);
  }

  /// <summary>
  /// index is a virtual scroll row, and modulo turns it into a real unit index; for example, with 3
  /// units row 151 gives 151 % 3 = 1. Effects are gathered before the tab buttons are enabled
  /// because the effects button depends on effects.Count.
  /// </summary>
  void ShowUnitInfoAfterScroll(int index) {
    unitIndex = index % units.Count;
    currentUnit = units[unitIndex];
    AEUnitInfoListSlotUI.SelectedIndex = -1;
    infoBoxUnit.ShowInfo(currentUnit,infoBoxUnit.ShowsDesc);
    infoBoxUnit.gameObject.SetActive( true );
    infoBoxItem.gameObject.SetActive( false );
    GetEffects();

    AEUnitInfoButton.FindByAction(AEUnitInfoButton.Action.ShowEffects).Active = (effects.Count == 0) ? false:true;
    AEUnitInfoButton.FindByAction(AEUnitInfoButton.Action.ShowPerks).Active = (currentUnit.Entity.Perks.Count == 0) ? false:true;
    // Each skill fills the row chosen by its slot; skills in any other slot are ignored.
    foreach( SkillInfo si in currentUnit.Skills ) {
      switch( si.Slot ){
        case Saga.Common.Slots.Single: {
          skill0_icon.sprite = SpriteManager.findManagerByNameOrAdd( "skills" ).findSpriteByName( si.Icon );
          skill0_title.text = LocalLang.findTextWithStringId( si.Name );
          // Rebuilding the text mesh now makes the bounds measured below match the new title.
          skill0_title.ForceMeshUpdate();
          skill0_desc.text = LocalLang.findTextWithStringId( si.Description );
          Vector3 pos = skill0_pos.localPosition;
          // Places the marker one unit right of the title's right edge: the title's x plus its
          // full width (twice the half extent) plus 1; for example, x 2 and extents.x 3 give 2 + 6
          // + 1 = 9.
          pos.x = skill0_title.transform.localPosition.x + AE.Utils.GetGameObjectBounds( skill0_title.transform ).extents.x * 2 + 1;
          skill0_pos.localPosition = pos;
        } break;
        case Saga.Common.Slots.Halfleft: {
          skill1_icon.sprite = SpriteManager.findManagerByNameOrAdd( "skills" ).findSpriteByName( si.Icon );
          skill1_title.text = LocalLang.findTextWithStringId( si.Name );
          skill1_title.ForceMeshUpdate();
          skill1_desc.text = LocalLang.findTextWithStringId( si.Description );
          Vector3 pos = skill1_pos.localPosition;
          pos.x = skill1_title.transform.localPosition.x + AE.Utils.GetGameObjectBounds( skill1_title.transform ).extents.x * 2 + 1;
          skill1_pos.localPosition = pos;
        } break;
        case Saga.Common.Slots.Halfright: {
          skill2_icon.sprite = SpriteManager.findManagerByNameOrAdd( "skills" ).findSpriteByName( si.Icon );
          skill2_title.text = LocalLang.findTextWithStringId( si.Name );
          skill2_title.ForceMeshUpdate();
          skill2_desc.text = LocalLang.findTextWithStringId( si.Description );
          Vector3 pos = skill2_pos.localPosition;
          pos.x = skill2_title.transform.localPosition.x + AE.Utils.GetGameObjectBounds( skill2_title.transform ).extents.x * 2 + 1;
          skill2_pos.localPosition = pos;
        } break;
      }
    }

    // Returns to the skills tab after each unit change; if skills is already the tab, ButtonClick
    // returns early and nothing changes.
    ButtonClick( AEUnitInfoButton.Action.ShowSkills );
  }

  /// <summary>
  /// A null argument is ignored, so the previous list stays.
  /// </summary>
  public void SetEquipItems( InventoryItemInfoList itemsEquipment ) {
    if( itemsEquipment != null )
      this.itemsEquipment = itemsEquipment;
  }

  /// <summary>
  /// unitIndex is a real index into a non-empty list, and the scroll starts near the middle of the
  /// virtual range. With 4 units and index 2, the row is (int)(100 * 0.5 * 4) + 2 = 202, and 202 %
  /// 4 = 2 maps it back. With one unit, the amplifier 1 gives (int)0.5 + 0 = 0.
  /// </summary>
  public void SetUnitsInfo( BattleSlots units, int unitIndex = 0 ) {
    this.units = units;
    this.unitIndex = unitIndex;
    currentUnit = units[unitIndex];
    unitsAmplifier = units.Count > 1 ? 100 : 1;

    unitListHandler.SetUnits( units );
    unitListHandler.CurrentIndex = (int)( unitsAmplifier * 0.5f * units.Count ) + unitIndex;
    unitListHandler.scrollSquad.SetScrollToItem( unitListHandler.CurrentIndex );
    ShowUnitInfoAfterScroll( unitListHandler.CurrentIndex );

    ButtonClick( AEUnitInfoButton.Action.ShowSkills );
  }

  /// <summary>
  /// Reuses the stored units list, so SetUnitsInfo must have run first.
  /// </summary>
  public void ShowUnitAtIndex( int unitIndex ){
    SetUnitsInfo( units, unitIndex );
  }

  public void ShowUnitInfo( bool showDesc ){
    AEUnitInfoListSlotUI.SelectedIndex = -1;
    infoBoxUnit.ShowInfo( currentUnit, showDesc );
    infoBoxUnit.gameObject.SetActive( true );
    infoBoxItem.gameObject.SetActive( false );
  }

  public void ShowItemInfo( string itemId ){
    infoBoxUnit.gameObject.SetActive( false );
    infoBoxItem.gameObject.SetActive( true );
    // An item matches when its Id, converted to text, equals itemId.
    infoBoxItem.ShowItemInfo( itemsEquipment.Find( Item => Item.Id.ToString().Equals( itemId ) ) );
  }

  /// <summary>
  /// Filters currentUnit's effects again, then reloads the effects scroll so its row count comes
  /// from the new list.
  /// </summary>
  public void GetEffects(){
    effects.Clear();
    foreach( Effect e in currentUnit.effects )
      if( AE.Utils.WillShowEffect( currentUnit, e ) ) {
        effects.Add(e);
      }

    scrollEffects.ReloadData();
  }

  /// <summary>
  /// A request for the current tab returns at once. The three tab actions swap the panels and move
  /// the highlight from the old tab's button to the new one; the other actions leave tab unchanged.
  /// </summary>
  public void ButtonClick( AEUnitInfoButton.Action action ) {
    if( tab == action )
      return;
    
    switch( action ) {
      case AEUnitInfoButton.Action.ShowPerks: {
        fperks.SetActive( true );
        feffects.SetActive( false );
        fskills.SetActive( false );
        scrollPerks.ReloadData();
        scrollPerks.SetScrollPosition(0);
        // The old tab's button is unhighlighted before tab is overwritten, so only one button
        // stays highlighted.
        AEUnitInfoButton.FindByAction( tab ).Highlighted = false;
        tab = action;
        AEUnitInfoButton.FindByAction( tab ).Highlighted = true;
      } break;
      case AEUnitInfoButton.Action.ShowEffects: {
        fperks.SetActive( false );
        feffects.SetActive( true );
        fskills.SetActive( false );
        scrollEffects.ReloadData();
        scrollEffects.SetScrollPosition(0);
        AEUnitInfoButton.FindByAction( tab ).Highlighted = false;
        tab = action;
        AEUnitInfoButton.FindByAction( tab ).Highlighted = true;
        } break;
      case AEUnitInfoButton.Action.ShowSkills: {
        fperks.SetActive( false );
        feffects.SetActive( false );
        fskills.SetActive( true );
        AEUnitInfoButton.FindByAction( tab ).Highlighted = false;
        tab = action;
        AEUnitInfoButton.FindByAction( tab ).Highlighted = true;
        } break;
      case AEUnitInfoButton.Action.UnitInfo: {
        ShowUnitInfo( false );
      } break;
      case AEUnitInfoButton.Action.UnitInfoDesc: {
        ShowUnitInfo( true );
        } break;
      case AEUnitInfoButton.Action.PreviousUnit: {
        unitListHandler.ShowUnit( true );
      }break;
      case AEUnitInfoButton.Action.NextUnit: {
        unitListHandler.ShowUnit( false );
      } break;
      case AEUnitInfoButton.Action.HideInfo: {
        gameObject.SetActive( false );
      } break;
      case AEUnitInfoButton.Action.ShowSkin: {
        PopupCharFullSkin.self.ShowCharSkin(currentUnit.Entity.Skin);
      } break;
    }
  }

  /// <summary>
  /// Hides the popup and its top panel, then places the popup relative to the current chamber. For
  /// the scene chambers it goes 5 units back along z from that scene's position. Map and Tournament
  /// use a camera layer at 8 units instead and also show the top panel. An unlisted chamber ID
  /// keeps the previous position, and in every case the popup stays hidden.
  /// </summary>
  public void CalibratePosition() {
    gameObject.SetActive( false );
    top_panel.gameObject.SetActive( false );

    switch( Chamber.CurrentChamberID ) {
      case "Adventures": {
        transform.localPosition = SceneAdventures.self.transform.position - Vector3.forward * 5;
        root.transform.localPosition = Vector3.down * 2;
      } break;
      case "Inventory" : {
        transform.localPosition = SceneInventory.self.transform.position - Vector3.forward * 5;
        root.transform.localPosition = Vector3.zero;
      } break;
      case "ShopUnits": {
        transform.localPosition = SceneMercenaries.self.transform.position - Vector3.forward * 5;
        root.localPosition = new Vector3( 0, -2, 0 );
      } break;
      case "Squad": {
        transform.localPosition = SceneSquad.self.transform.position - Vector3.forward * 5;
        root.localPosition = new Vector3( 0, -2, 0 );
      } break;
      case "Tavern": {
        transform.localPosition = SceneTavern.self.transform.position - Vector3.forward * 5;
        root.transform.localPosition = new Vector3( 0, -2, 0 );
      } break;
      case "Training": {
        transform.localPosition = SceneTraining.self.transform.position - Vector3.forward * 5;
        root.localPosition = new Vector3( 0, -2, 0 );
      } break;
      case "Map": {
        top_panel.gameObject.SetActive( true );
        transform.localPosition = CameraManager.self.popups.transform.position - Vector3.forward * 8;
        root.localPosition = new Vector3( 0, -2, 0 );
      } break;
      case "Tournament": {
        top_panel.gameObject.SetActive( true );
        transform.localPosition = CameraManager.self.overAll.transform.position - Vector3.forward * 8;
        root.localPosition = new Vector3( 0, -2, 0 );
      } break;
    }
  }
  
}
