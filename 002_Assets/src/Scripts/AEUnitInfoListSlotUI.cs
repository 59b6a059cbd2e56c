using System.Collections.Generic;
using UnityEngine;
using Saga.Common;

/// <summary>
/// One equipment slot of a unit in the unit info list. Tapping an equipped item selects the slot and shows
/// the item in the info panel; SelectedIndex = -1 (the unit itself shown) clears the selection.
/// </summary>
public class AEUnitInfoListSlotUI : AE.Button {
  public EquippmentSlot slot;
  public SpriteRenderer icon;
  public GameObject fg_selected;

  static List<AEUnitInfoListSlotUI> list = new List<AEUnitInfoListSlotUI>();
  static int selectedIndex = -1;

  public static int SelectedIndex {
    get { return selectedIndex; }
    set {
      AEUnitInfoListSlotUI oldSlot = FindByIndex( selectedIndex );
      selectedIndex = value;
      if( oldSlot != null ) oldSlot.ToogleSelected();
      AEUnitInfoListSlotUI newSlot = FindByIndex( selectedIndex );
      if( newSlot != null ) newSlot.ToogleSelected();
    }
  }

  static AEUnitInfoListSlotUI FindByIndex( int index ) {
    if( index == -1 )
      return null;
    foreach( var s in list )
      if( s.index == index )
        return s;
    return null;
  }

  int index = -1;
  InventoryItemInfo item;

  protected override void Awake() {
    base.Awake();
    list.Add( this );
  }

  protected override void OnDestroy() {
    list.Remove( this );
    base.OnDestroy();
  }

  // Shows the item the unit wears in this slot; the index tells the slot of each row apart.
  public void SetItem( UnitInfo unit, int row ) {
    index = row * 16 + (int)slot;
    item = null;

    EquippmentInfo equipped = unit.getEquippedItem( slot );
    if( equipped != null ) {
      string itemId = equipped.ItemID;
      item = AEUnitInfo.self.itemsEquipment.Find( i => i.Id.ToString().Equals( itemId ) );
    }

    icon.gameObject.SetActive( item != null );
    if( item != null )
      AE.Utils.SetSplitSprite( icon, AE.Utils.GetSpriteIconByItemType( item ) );

    ToogleSelected();
  }

  void ToogleSelected() {
    fg_selected.SetActive( index != -1 && index == selectedIndex );
  }

  protected override void OnClick() {
    base.OnClick();
    if( item == null )
      return;

    SelectedIndex = index;
    AEUnitInfo.self.ShowItemInfo( item.Id.ToString() );
  }
}
