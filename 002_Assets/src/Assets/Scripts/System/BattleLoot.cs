using UnityEngine;

// The loot panel of the unit info: the items the killed monsters dropped in this battle.
public class BattleLoot : MonoBehaviour {
  public InventoryItemInfoList items = new InventoryItemInfoList();

  private void Start() {
    BattleHandler.Instance.OnLootDropped += Instance_OnLootDropped;
  }

  private void OnDestroy() {
    if (BattleHandler.Instance != null) {
      BattleHandler.Instance.OnLootDropped -= Instance_OnLootDropped;
    }
  }

  private void Instance_OnLootDropped(BattleSlotBase target, InventoryItemInfo item, int index) {
    items.Add(item);
  }
}
