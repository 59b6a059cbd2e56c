using System.Collections.Generic;
using UnityEngine;
using Saga.Common;
using Saga.Database.Entities;

/// <summary>
/// Battle stats of the squad outside a battle (map, adventure, squad, tavern, temple, inventory): each unit gets a
/// battle slot initialized as in a battle (level, perks, equippment, persistent stats and the party's effects).
/// </summary>
public class BattleStatsCalculator : MonoBehaviour
{
	// one slot object per unit, kept between calculations
	Dictionary<string, BattleSlotUnit> slotsByUnit = new Dictionary<string, BattleSlotUnit>();
	BattleSlots slots = new BattleSlots();

	/// <summary>
	/// The squad's slots of the last calcStats; in a battle, the battle's units.
	/// </summary>
	public BattleSlots Slots
	{
		get
		{
			if (BattleController.Instance != null)
				return BattleController.Instance.AllSlots.AllNotEmpty();
			return slots;
		}
	}

	/// <summary>
	/// The calculator of the scene, added to the parent (or to a new object) when there is none; with units, their stats are calculated.
	/// </summary>
	public static BattleStatsCalculator FindInSceneOrAdd(GameObject parent, UnitInfoList units)
	{
		BattleStatsCalculator calc = FindObjectOfType<BattleStatsCalculator>();
		if (calc == null)
		{
			if (parent == null)
				parent = new GameObject("BattleStatsCalculator");
			calc = parent.AddComponent<BattleStatsCalculator>();
		}
		if (units != null)
			calc.calcStats(units, null);
		return calc;
	}

	BattleSlotUnit slotFor(UnitInfo unit)
	{
		BattleSlotUnit slot;
		if (!slotsByUnit.TryGetValue(unit.UnitID ?? string.Empty, out slot) || slot == null)
		{
			var go = new GameObject("stats-" + unit.UnitID);
			go.transform.SetParent(transform, false);
			slot = go.AddComponent<BattleSlotUnit>();
			slotsByUnit[unit.UnitID ?? string.Empty] = slot;
		}
		slot.Slot = unit.Slot;
		slot.Relation = Relation.Friendly;
		slot.Fraction = Fractions.Unit;
		slot.Initialize(unit, BalanceAsset.Instance);
		return slot;
	}

	/// <summary>
	/// The squad's slots with their stats: perks and equippment of every unit, then the party's effects (actions may be null).
	/// </summary>
	public BattleSlots calcStats(UnitInfoList units, PersistentActionList actions)
	{
		var result = new BattleSlots();
		foreach (var unit in units)
			result.Append(slotFor(unit));
		foreach (var slot in result)
			slot.inintializePerksAndEquippment(result);
		if (actions != null)
			foreach (var slot in result)
				slot.applyGlobalEffects(result, actions);
		slots = result;
		return result;
	}

	/// <summary>
	/// One unit's slot with its stats, on its own (no squad, no party effects).
	/// </summary>
	public BattleSlotBase calcStatsSingle(UnitInfo unit)
	{
		BattleSlotUnit slot = slotFor(unit);
		slot.inintializePerksAndEquippment(BattleSlots.WithSlots(slot));
		return slot;
	}

	/// <summary>
	/// A trap's skill cast on the squad, as by a hostile caster; returns the slots it hit.
	/// </summary>
	public BattleSlots applyTrap(SkillInfo trap)
	{
		var hit = new BattleSlots();
		BattleSlots squad = Slots.Alive();
		int level = 1;
		foreach (var slot in squad)
			level = Mathf.Max(level, slot.Entity.Level);
		foreach (var action in trap.Actions)
		{
			action.importActionDerivedData(trap);
			BattleSlots targets = squad.WithTarget(action.Target, Relation.Hostile, action.Relation, Fractions.Monster, Saga.Common.Slots.None);
			BattleSlotBase.applyActionForTargets(ApplyActionInfo.New(action, null, targets, false, false, squad, null, level, Relation.Hostile, Fractions.Monster, trap));
			hit.Append(targets);
		}
		return hit;
	}

	/// <summary>
	/// A consumable used on the unit at the slot: its skill's actions go to the targets they ask for.
	/// </summary>
	public void consumeItem(Slots slot, InventoryItemInfo item)
	{
		BattleSlotBase target = Slots.AtSlot(slot);
		if (target == null || item.skillInfo == null)
		{
			Debug.LogErrorFormat("Can not use item {0} on slot {1}", item.itemID, slot);
			return;
		}
		Dictionary<Action, BattleSlots> actions;
		Slots.FindAffectedTargetsForAnItem(item.skillInfo, target, out actions);
		foreach (var pair in actions)
		{
			pair.Key.importActionDerivedData(item.skillInfo);
			BattleSlotBase.applyActionForTargets(ApplyActionInfo.New(pair.Key, null, pair.Value, false, false, Slots, null, target.Entity.Level, Relation.Friendly, Fractions.Unit, item.skillInfo));
		}
	}

	/// <summary>
	/// Writes the slots' state back into the units: health lost (a persistent stat), alive, and the lasting debuffs (a trap's) as
	/// the unit's persistent actions, the ones applyPlayerRemoveDebuffs takes off; units without a slot stay as they are.
	/// </summary>
	public void collectUnits(BattleSlots battleSlots, ref UnitInfoList units)
	{
		var collected = new UnitInfoList();
		foreach (var unit in units)
		{
			BattleSlotBase slot = battleSlots.Find(s => s.Entity == unit || (s.Entity != null && s.Entity.UnitID == unit.UnitID));
			if (slot != null)
			{
				unit.Stats.setStatValue(SkillStats.HP, Mathf.Min(0, slot.statsRel.HP));
				unit.ActualHealth = slot.ActiveHealth;
				unit.IsAlive = slot.Alive;
				foreach (Effect eff in slot.effects)
				{
					PersistentAction pa = eff.action as PersistentAction;
					if (eff.effectType == ActionType.Persistent && pa != null && (pa.Type == SkillTypes.DeBuff || pa.Type == SkillTypes.Trap) && !unit.Actions.Contains(pa))
						unit.Actions.Add(pa);
				}
			}
			collected.Add(unit);
		}
		units = collected;
	}

	/// <summary>
	/// A bought effect (temple buff) on the party: its actions become persistent actions applied now.
	/// </summary>
	public static void applyPlayerEffects(PersistentActionList actions, SkillInfo buff)
	{
		if (buff == null)
			return;
		foreach (var action in buff.Actions)
		{
			var pac = new PersistentAction();
			pac.Parse(action.ToJSON);
			pac.AppliedOn = PlayerInfo.GetServerTime();
			pac.importActionDerivedData(buff);
			actions.Add(pac);
		}
	}

	/// <summary>
	/// Takes the debuffs (traps, curses) off the squad's units.
	/// </summary>
	public static void applyPlayerRemoveDebuffs(UnitInfoList units)
	{
		foreach (var unit in units)
			unit.Actions.RemoveAll(a => a.Type == SkillTypes.DeBuff || a.Type == SkillTypes.Trap);
	}
}
