/*
 * Gathers every event of a fight in one component: battle code reports a step by calling the
 * matching callX method, which invokes the OnX event of the same name with the same arguments, so
 * units, UI and effects can listen without referring to each other. Listeners reach the hub
 * through the static Instance, which Awake points at the newest hub. Events belong to one hub
 * object, so a listener subscribed to an earlier hub is not moved to a later one. When the current
 * hub is destroyed, OnDestroy asks BattleHandlerGenerator to regenerate one, unless the
 * generator's own object is the one going away.
 */
using UnityEngine;
using Saga.Common;
using Action = Saga.Database.Entities.Action;

/// <summary>
/// The delegate types below fix the argument list of each event, and each callX method passes its
/// arguments through unchanged.
/// </summary>
public delegate void BattleCallback();
public delegate void BattleTurnCallback(Relation turn);
/// <summary>
/// A turn event's Relation with the wave's index put before it.
/// </summary>
public delegate void BattleWaveCallback(int index, Relation turn);
/// <summary>
/// Used by every event about a single unit, from being added to dying or reviving.
/// </summary>
public delegate void BattleSlotCallback(BattleSlotBase unit);
/// <summary>
/// Two-unit form: the first slot acts on the second, as in target selection, health changes and
/// kills.
/// </summary>
public delegate void BattleSlotsCallback(BattleSlotBase caster, BattleSlotBase target);
/// <summary>
/// Carries the unit and a Slots value, for slot changes and for dragging over a slot.
/// </summary>
public delegate void BattleSlotChangedCallback(BattleSlotBase unit, Slots slot);
public delegate void BattleSkillCallback(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill);
public delegate void BattleSkillActionCallback(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Action action);
/// <summary>
/// Also carries a SkillPerformFlag and a float power; OnActionPerformed and OnDamageReceived share
/// this signature.
/// </summary>
public delegate void BattleActionCallback(BattleSlotBase caster, BattleSlotBase target, Action action, SkillPerformFlag flag, float power);
public delegate void BattleChargeCallback(BattleSlotBase unit, SkillInfo skill);
public delegate void BattleUnchargeCallback(BattleSlotBase unit, SkillInfo skill, bool moved);
public delegate void BattleEffectCallback(Effect effect);
public delegate void BattleEffectTargetCallback(Effect effect, BattleSlotBase target);
/// <summary>
/// Takes an ApplyActionInfo; in this class only OnConditianalActionAdded uses it.
/// </summary>
public delegate void BattleConditionalActionCallback(ApplyActionInfo info);
public delegate void BattleItemCallback(InventoryItemInfo item);
public delegate void BattleItemTargetCallback(InventoryItemInfo item, BattleSlotBase target);
/// <summary>
/// Loot events pass the unit first, then the item and an int index, while the item events put the
/// item first.
/// </summary>
public delegate void BattleLootCallback(BattleSlotBase target, InventoryItemInfo item, int index);
public delegate void BattleLocationCallback(LocationAttributes attribute);

// The battle's event hub: every step of a fight is told here (callX) and handed to the listeners of OnX.
public class BattleHandler : MonoBehaviour
{
    /// <summary>
    /// Points at the hub that woke last: nothing keeps an earlier hub, so each new BattleHandler
    /// takes over this reference in Awake.
    /// </summary>
    public static BattleHandler Instance { get; set; }

    // battle and turns
    public event BattleTurnCallback OnBattleStarted;
    public event BattleTurnCallback OnBattleEnded;
    public event BattleWaveCallback OnWaveStarted;
    public event BattleTurnCallback OnTurnStarted;
    public event BattleTurnCallback OnTurnEnded;
    public event BattleTurnCallback OnTurnSkipped;
    public event BattleTurnCallback OnTurnTimeOut;
    /// <summary>
    /// Raised with no arguments when auto fight is switched on or off, through the two
    /// callAutoFight methods.
    /// </summary>
    public event BattleCallback OnAutoFightActivated;
    public event BattleCallback OnAutoFightDeactivated;
    public event BattleCallback OnButtonUnitInfoPushed;
    public event BattleCallback OnLocalEffectsReset;
    public event BattleLocationCallback OnLocationAttributeChanged;

    // units
    public event BattleSlotCallback OnUnitAdded;
    public event BattleSlotCallback OnUnitInitialized;
    public event BattleSlotCallback OnUnitDeinitialized;
    public event BattleSlotCallback OnUnitRemoved;
    public event BattleSlotCallback OnUnitSpawned;
    public event BattleSlotCallback OnUnitSelected;
    public event BattleSlotCallback OnUnitDeselected;
    /// <summary>
    /// The caster comes first and the chosen target second, as callTargetSelected passes them.
    /// </summary>
    public event BattleSlotsCallback OnTargetSelected;
    public event BattleSlotCallback OnCantBeSelectedAsTarget;
    public event BattleSlotChangedCallback OnUnitSlotChanged;
    public event BattleSlotCallback OnUnitDraggingEnded;
    public event BattleSlotChangedCallback OnUnitDraggingOverSlotStarted;
    public event BattleSlotChangedCallback OnUnitDraggingOverSlotEnded;
    public event BattleSlotsCallback OnUnitHealthChanged;
    /// <summary>
    /// OnUnitKilled carries both the unit that dealt the kill and the unit that fell, while
    /// OnUnitDied carries only the fallen unit.
    /// </summary>
    public event BattleSlotsCallback OnUnitKilled;
    public event BattleSlotCallback OnUnitDied;
    public event BattleSlotCallback OnUnitRevived;

    // skills and actions
    public event BattleSkillCallback OnSkillPerformStarted;
    public event BattleSkillCallback OnSkillMissed;
    public event BattleSkillCallback OnSkillPerformed;
    public event BattleSkillActionCallback OnMainActionStarted;
    public event BattleSkillActionCallback OnMainActionAppliedOnTarget;
    public event BattleSkillActionCallback OnMainActionApplied;
    public event BattleSkillActionCallback OnSecondaryActionApplied;
    /// <summary>
    /// OnActionPerformed and OnDamageReceived share one signature; which of them fires depends only
    /// on which call method the battle code uses.
    /// </summary>
    public event BattleActionCallback OnActionPerformed;
    public event BattleActionCallback OnDamageReceived;
    public event BattleConditionalActionCallback OnConditianalActionAdded;
    public event BattleChargeCallback OnSkillCharged;
    public event BattleUnchargeCallback OnSkillUncharged;
    public event BattleSlotCallback OnSkillChargeDecreased;

    // effects
    public event BattleEffectTargetCallback OnEffectAdded;
    public event BattleEffectTargetCallback OnEffectRemoved;
    public event BattleEffectCallback OnEffectUpdated;
    public event BattleEffectCallback OnEffectPerformed;
    public event BattleEffectCallback OnEffectActiveChanged;
    public event BattleSlotCallback OnEffectUpdateStarted;
    public event BattleSlotCallback OnEffectUpdateEnded;

    // items and loot
    public event BattleItemCallback OnItemSelected;
    public event BattleItemCallback OnItemDeselected;
    public event BattleItemTargetCallback OnItemUsed;
    public event BattleLootCallback OnLootDropped;

    void Awake()
    {
        // Awake runs before Start on the components of a loaded scene, so listeners that subscribe
        // in Start find Instance already set.
        Instance = this;
    }

    // A battle's hub hands the hub back to the one kept outside battles. Without one it stays the Instance (destroyed, so
    // it compares to null): listeners leaving with the battle still unsubscribe from it, and calls made afterwards still work.
    void OnDestroy()
    {
        // The cast to object makes this a plain reference comparison instead of Unity's overloaded
        // equality; the last check stops a hub on the generator's own object from calling
        // Regenerate while it is being destroyed.
        if ((object)Instance == this && BattleHandlerGenerator.self != null && BattleHandlerGenerator.self.gameObject != gameObject)
        {
            // Only the current hub gets here, so a hub already replaced by a newer Awake leaves
            // Instance alone when it goes.
            BattleHandlerGenerator.self.Regenerate();
        }
    }

    /// <summary>
    /// Each callX checks its event for null because invoking an event with no subscribers throws
    /// NullReferenceException. With subscribers, the handlers run in the order they subscribed, and
    /// a handler that throws stops the ones after it.
    /// </summary>
    public void callBattleStarted(Relation turn) { if (OnBattleStarted != null) OnBattleStarted(turn); }
    public void callBattleEnded(Relation turn) { if (OnBattleEnded != null) OnBattleEnded(turn); }
    public void callTurnStarted(Relation turn) { if (OnTurnStarted != null) OnTurnStarted(turn); }
    public void callTurnEnded(Relation turn) { if (OnTurnEnded != null) OnTurnEnded(turn); }
    public void callTurnSkipped(Relation turn) { if (OnTurnSkipped != null) OnTurnSkipped(turn); }
    public void callTurnTimeOut(Relation turn) { if (OnTurnTimeOut != null) OnTurnTimeOut(turn); }
    public void callAutoFightActivated() { if (OnAutoFightActivated != null) OnAutoFightActivated(); }
    public void callAutoFightDeactivated() { if (OnAutoFightDeactivated != null) OnAutoFightDeactivated(); }

    /// <summary>
    /// The unit is handed to the listeners as given, with no null check on it.
    /// </summary>
    public void callUnitAdded(BattleSlotBase unit) { if (OnUnitAdded != null) OnUnitAdded(unit); }
    public void callUnitInitialized(BattleSlotBase unit) { if (OnUnitInitialized != null) OnUnitInitialized(unit); }
    public void callUnitDeinitialized(BattleSlotBase unit) { if (OnUnitDeinitialized != null) OnUnitDeinitialized(unit); }
    public void callUnitRemoved(BattleSlotBase unit) { if (OnUnitRemoved != null) OnUnitRemoved(unit); }
    public void callUnitSpawned(BattleSlotBase unit) { if (OnUnitSpawned != null) OnUnitSpawned(unit); }
    public void callUnitSelected(BattleSlotBase unit) { if (OnUnitSelected != null) OnUnitSelected(unit); }
    public void callUnitDeselected(BattleSlotBase unit) { if (OnUnitDeselected != null) OnUnitDeselected(unit); }
    public void callTargetSelected(BattleSlotBase caster, BattleSlotBase target) { if (OnTargetSelected != null) OnTargetSelected(caster, target); }
    public void callCantBeSelectedAsTarget(BattleSlotBase unit) { if (OnCantBeSelectedAsTarget != null) OnCantBeSelectedAsTarget(unit); }
    public void callUnitSlotChanged(BattleSlotBase unit, Slots slot) { if (OnUnitSlotChanged != null) OnUnitSlotChanged(unit, slot); }
    public void callUnitDraggingEnded(BattleSlotBase unit) { if (OnUnitDraggingEnded != null) OnUnitDraggingEnded(unit); }
    public void callUnitDraggingOverSlotStarted(BattleSlotBase unit, Slots slot) { if (OnUnitDraggingOverSlotStarted != null) OnUnitDraggingOverSlotStarted(unit, slot); }
    public void callUnitDraggingOverSlotEnded(BattleSlotBase unit, Slots slot) { if (OnUnitDraggingOverSlotEnded != null) OnUnitDraggingOverSlotEnded(unit, slot); }
    /// <summary>
    /// Caster first, target second, the order BattleSlotsCallback declares; the kill call below
    /// keeps the same order.
    /// </summary>
    public void callUnitHealthChanged(BattleSlotBase caster, BattleSlotBase target) { if (OnUnitHealthChanged != null) OnUnitHealthChanged(caster, target); }
    public void callUnitKilled(BattleSlotBase caster, BattleSlotBase target) { if (OnUnitKilled != null) OnUnitKilled(caster, target); }
    public void callUnitDied(BattleSlotBase unit) { if (OnUnitDied != null) OnUnitDied(unit); }
    public void callUnitRevived(BattleSlotBase unit) { if (OnUnitRevived != null) OnUnitRevived(unit); }

    /// <summary>
    /// The skill calls share caster, target and skill. The main and secondary action calls below
    /// add the Action being applied.
    /// </summary>
    public void callSkillPerformStarted(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill) { if (OnSkillPerformStarted != null) OnSkillPerformStarted(caster, target, skill); }
    public void callSkillMissed(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill) { if (OnSkillMissed != null) OnSkillMissed(caster, target, skill); }
    public void callSkillPerformed(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill) { if (OnSkillPerformed != null) OnSkillPerformed(caster, target, skill); }
    public void callMainActionStarted(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Action action) { if (OnMainActionStarted != null) OnMainActionStarted(caster, target, skill, action); }
    public void callMainActionAppliedOnTarget(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Action action) { if (OnMainActionAppliedOnTarget != null) OnMainActionAppliedOnTarget(caster, target, skill, action); }
    public void callMainActionApplied(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Action action) { if (OnMainActionApplied != null) OnMainActionApplied(caster, target, skill, action); }
    public void callSecondaryActionApplied(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Action action) { if (OnSecondaryActionApplied != null) OnSecondaryActionApplied(caster, target, skill, action); }
    /// <summary>
    /// The flag and the float power reach the listeners exactly as the caller gave them, unrounded.
    /// </summary>
    public void callActionPerformed(BattleSlotBase caster, BattleSlotBase target, Action action, SkillPerformFlag flag, float power) { if (OnActionPerformed != null) OnActionPerformed(caster, target, action, flag, power); }
    public void callDamageReceived(BattleSlotBase caster, BattleSlotBase target, Action action, SkillPerformFlag flag, float power) { if (OnDamageReceived != null) OnDamageReceived(caster, target, action, flag, power); }
    public void callConditianalActionAdded(ApplyActionInfo info) { if (OnConditianalActionAdded != null) OnConditianalActionAdded(info); }
    public void callSkillCharged(BattleSlotBase unit, SkillInfo skill) { if (OnSkillCharged != null) OnSkillCharged(unit, skill); }
    /// <summary>
    /// moved is handed through unchanged, next to the unit and the skill.
    /// </summary>
    public void callSkillUncharged(BattleSlotBase unit, SkillInfo skill, bool moved) { if (OnSkillUncharged != null) OnSkillUncharged(unit, skill, moved); }
    public void callSkillChargeDecreased(BattleSlotBase unit) { if (OnSkillChargeDecreased != null) OnSkillChargeDecreased(unit); }

    /// <summary>
    /// The added and removed calls also name the target unit, while the updated, performed and
    /// active-changed calls pass only the effect.
    /// </summary>
    public void callEffectAdded(Effect effect, BattleSlotBase target) { if (OnEffectAdded != null) OnEffectAdded(effect, target); }
    public void callEffectRemoved(Effect effect, BattleSlotBase target) { if (OnEffectRemoved != null) OnEffectRemoved(effect, target); }
    public void callEffectUpdated(Effect effect) { if (OnEffectUpdated != null) OnEffectUpdated(effect); }
    public void callEffectPerformed(Effect effect) { if (OnEffectPerformed != null) OnEffectPerformed(effect); }
    public void callEffectActiveChanged(Effect effect) { if (OnEffectActiveChanged != null) OnEffectActiveChanged(effect); }
    /// <summary>
    /// The unit is the only argument of both the update-started and update-ended events, so no
    /// effect is passed with them.
    /// </summary>
    public void callEffectUpdateStarted(BattleSlotBase unit) { if (OnEffectUpdateStarted != null) OnEffectUpdateStarted(unit); }
    public void callEffectUpdateEnded(BattleSlotBase unit) { if (OnEffectUpdateEnded != null) OnEffectUpdateEnded(unit); }

    /// <summary>
    /// Selecting and deselecting pass only the item, and callItemUsed also names the unit it was
    /// used on.
    /// </summary>
    public void callItemSelected(InventoryItemInfo item) { if (OnItemSelected != null) OnItemSelected(item); }
    public void callItemDeselected(InventoryItemInfo item) { if (OnItemDeselected != null) OnItemDeselected(item); }
    public void callItemUsed(InventoryItemInfo item, BattleSlotBase target) { if (OnItemUsed != null) OnItemUsed(item, target); }
    /// <summary>
    /// index is forwarded as given, after the unit and the item.
    /// </summary>
    public void callLootDropped(BattleSlotBase target, InventoryItemInfo item, int index) { if (OnLootDropped != null) OnLootDropped(target, item, index); }
}
