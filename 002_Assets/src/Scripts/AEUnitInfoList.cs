using UnityEngine;

/// <summary>
/// The scrolling list of units in the unit info panel: one row per unit, shown with its equipment
/// (AEUnitInfoListSlotUI). The rows repeat the units unitsAmplifier times so that the list turns around;
/// AEUnitInfo shows the unit of the row the list stops at.
/// </summary>
public class AEUnitInfoList : MonoBehaviour {
  public AEScrollViewHandler scrollSquad;

  public int CurrentIndex { get; set; }

  BattleSlots units;

  void Awake() {
    scrollSquad.del_ItemsCount = ItemsCount;
    scrollSquad.del_SetItemAtRow = SetItemAtRow;
  }

  void OnDestroy() {
    scrollSquad.del_ItemsCount = null;
    scrollSquad.del_SetItemAtRow = null;
  }

  int ItemsCount() {
    return units == null ? 0 : units.Count * AEUnitInfo.unitsAmplifier;
  }

  void SetItemAtRow( object obj, int row ) {
    GameObject go = obj as GameObject;
    BattleSlotBase unit = units[row % units.Count];

    SpriteRenderer thumb = go.GetComponent<SpriteRenderer>();
    if( thumb != null )
      thumb.sprite = ResourcesLoader.Load<Sprite>( unit.Entity.Skin, ResourcesLoaderType.ThumbCharacters );

    foreach( AEUnitInfoListSlotUI slot in go.GetComponentsInChildren<AEUnitInfoListSlotUI>( true ) )
      slot.SetItem( unit.Entity, row );
  }

  public void SetUnits( BattleSlots units ) {
    this.units = units;
    CurrentIndex = 0;
    scrollSquad.ReloadData();
  }

  // Scrolls to the previous or the next unit; AEUnitInfo shows it once the list stops there.
  public void ShowUnit( bool previous ) {
    int count = ItemsCount();
    if( count == 0 )
      return;

    CurrentIndex = Mathf.Clamp( scrollSquad.CurrentMagnetizedRow + ( previous ? -1 : 1 ), 0, count - 1 );
    scrollSquad.SetScrollPositionAtRowAnimated( CurrentIndex );
  }
}
