using System.Collections.Generic;
using Saga.Common;

/// <summary>
/// The equipment the player received (loot, crafting, chests, level-up rewards) and has not looked at yet:
/// the inventory marks these items as new, the fast menu and the adventure screen show their count.
/// Leaving the inventory clears them.
/// </summary>
public class NewEquipmentManager {
	static NewEquipmentManager instance;
	public static NewEquipmentManager Instance {
		get {
			if (instance == null)
				instance = new NewEquipmentManager();
			return instance;
		}
	}

	readonly List<string> ids = new List<string>();

	public int ItemsCount { get { return ids.Count; } }

	public void AddEqupimentIDs(params string[] newIds) {
		foreach (string id in newIds) {
			if (!string.IsNullOrEmpty(id) && !ids.Contains(id))
				ids.Add(id);
		}
	}

	// Only the equipment among the given items counts as new equipment.
	public void AddEqupimentItems(params InventoryItemInfo[] items) {
		foreach (InventoryItemInfo item in items) {
			if (item != null && item.itemType == RewardItemType.Equipment)
				AddEqupimentIDs(item.Id);
		}
	}

	public void RemoveEqupimentIDs(params string[] oldIds) {
		foreach (string id in oldIds)
			ids.Remove(id);
	}

	public bool ContainsID(string id) {
		return ids.Contains(id);
	}

	public bool ContainsItem(InventoryItemInfo item) {
		return item != null && ContainsID(item.Id);
	}

	public void Clear() {
		ids.Clear();
	}
}
