/*
 * Tab and navigation buttons of the unit popup. Each button adds itself to a static list in Awake
 * and removes itself in OnDestroy, so FindByAction finds the live button for an action. Each click
 * forwards the button's action to AEUnitInfo.self.ButtonClick.
 */
using System.Collections.Generic;
using UnityEngine;

public class AEUnitInfoButton  : AE.Button {
  public enum Action {
    ShowPerks,     ShowEffects,  ShowSkills,
    UnitInfo,  PreviousUnit,  NextUnit,  UnitInfoDesc,  HideInfo,  ShowSkin
  }
  public Action action;

  static List<AEUnitInfoButton> bts = new List<AEUnitInfoButton>();
  /// <summary>
  /// Returns the first registered match, or null.
  /// </summary>
  public static AEUnitInfoButton FindByAction(Action action) {
    foreach( var b in bts )
      if( b.action == action )
        return b;
    
    return null;
  }

  protected override void Awake(){
    base.Awake();
    bts.Add( this );
  }

  protected override void OnDestroy() {
    bts.Remove( this );
    base.OnDestroy();
  }

  protected override void OnClick(){
    base.OnClick();
    AEUnitInfo.self.ButtonClick( action );
  }
}
