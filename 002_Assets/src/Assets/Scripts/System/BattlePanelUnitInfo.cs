/*
 * Scene component holding charge and loot panels, plus static state that BattlePanel sets before
 * opening unit dialogs: the selected unit and the tab index.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;
using Saga.Database;

public class BattlePanelUnitInfo: MonoBehaviour {
  public TempChargeBar monstersChargePanel;
  public BattleLoot lootPanel;

  public static int LastTabIndex = 0;
  public static BattleSlotBase LastSelectedUnit = null;

  public BattlePanelUnitInfo() { }
}
