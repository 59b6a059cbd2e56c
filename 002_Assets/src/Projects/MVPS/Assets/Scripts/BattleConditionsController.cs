/*
 * Turns battle events into conditional actions. An action is registered under the trigger of its
 * first condition, and any further conditions become secondary checks that must all pass. Event
 * triggers (death, crit, ability, effect on a chosen target) use plain lists: each check returns
 * the entries that fired, the controller applies them at once and keeps the largest power. State
 * triggers (race, class, unit counts, health, cooldown, effect, elitness, location) use
 * while-active lists, which add an effect to the owner when a condition starts holding and remove
 * it when it stops. The handlers re-run the matching checks whenever the battle state those checks
 * read changes.
 */
#define GAME_DRAWER

using System;
using System.Collections.Generic;
using Saga.Database.Entities;
using UnityEngine;

using CActions = Saga.Common.ActionConditionTarget;
using Saga.Common;

/// <summary>
/// Subscribes to BattleHandler events for the component's lifetime. It keeps one list of registered
/// conditional actions per trigger, plus the caster, target and skill of the skill that most
/// recently started.
/// </summary>
public class BattleConditionsController : MonoBehaviour
{
    /// <summary>
    /// Maps each trigger to its registered entries. The keys are fixed by reset, and the indexer
    /// throws KeyNotFoundException for any trigger that reset does not add, so a new trigger must
    /// be added there first.
    /// </summary>
    public Dictionary<ActionConditionTrigger, ConditionCasterAndActionList> conditionsByTrigger;
    public Dictionary<ActionConditionTrigger, bool> conditionsState;

    /// <summary>
    /// Static, so the nested list classes read the same flag. It only gates logging and never
    /// changes results.
    /// </summary>
    public static bool debug = false;

    /// <summary>
    /// Set by OnSkillPerformStarted. checkOnEffect() reads this field as the unit that must belong
    /// to each condition's target set.
    /// </summary>
    [HideInInspector]
    public BattleSlotBase caster;
    [HideInInspector]
    public BattleSlotBase target;
    [HideInInspector]
    public SkillInfo skill;

    /// <summary>
    /// reset runs before any subscription, so the dictionary exists before a handler can index it.
    /// </summary>
    private void Start()
    {
        reset();
        BattleHandler.Instance.OnUnitDied += OnUnitDied;
        BattleHandler.Instance.OnUnitSpawned += OnUnitSpawn;
        BattleHandler.Instance.OnUnitKilled += Instance_OnUnitKilled;
        BattleHandler.Instance.OnSkillPerformStarted += OnSkillPerformStarted;
        BattleHandler.Instance.OnMainActionStarted += OnMainActionStarted;
        BattleHandler.Instance.OnMainActionApplied += Instance_OnMainActionApplied;
		BattleHandler.Instance.OnMainActionAppliedOnTarget += Instance_OnMainActionAppliedOnTarget;
        BattleHandler.Instance.OnActionPerformed += OnActionPerformed;
        BattleHandler.Instance.OnEffectAdded += OnEffectAdded;
        BattleHandler.Instance.OnEffectRemoved += OnEffectRemoved;
        BattleHandler.Instance.OnWaveStarted += OnWaveStarted;
        BattleHandler.Instance.OnTurnStarted += OnTurnStarted;
        BattleHandler.Instance.OnConditianalActionAdded += OnConditianalActionAdded;
        BattleHandler.Instance.OnLocalEffectsReset += OnLocalEffectsReset;
        BattleHandler.Instance.OnUnitHealthChanged += Instance_OnUnitHealthChanged;
        BattleHandler.Instance.OnUnitRevived += Instance_OnUnitRevived;
        BattleHandler.Instance.OnBattleStarted += Instance_OnBattleStarted;
        BattleHandler.Instance.OnLocationAttributeChanged += Instance_OnLocationAttributeChanged;
    }

    /// <summary>
    /// Removes exactly the handlers added in Start, so that BattleHandler.Instance holds no
    /// delegates to a destroyed component. The two lists must stay in step.
    /// </summary>
    private void OnDestroy()
    {
        BattleHandler.Instance.OnUnitDied -= OnUnitDied;
        BattleHandler.Instance.OnUnitSpawned -= OnUnitSpawn;
        BattleHandler.Instance.OnUnitKilled -= Instance_OnUnitKilled;
        BattleHandler.Instance.OnSkillPerformStarted -= OnSkillPerformStarted;
        BattleHandler.Instance.OnMainActionStarted -= OnMainActionStarted;
        BattleHandler.Instance.OnMainActionApplied -= Instance_OnMainActionApplied;
		BattleHandler.Instance.OnMainActionAppliedOnTarget -= Instance_OnMainActionAppliedOnTarget;
        BattleHandler.Instance.OnActionPerformed -= OnActionPerformed;
        BattleHandler.Instance.OnEffectAdded -= OnEffectAdded;
        BattleHandler.Instance.OnEffectRemoved -= OnEffectRemoved;
        BattleHandler.Instance.OnWaveStarted -= OnWaveStarted;
        BattleHandler.Instance.OnTurnStarted -= OnTurnStarted;
        BattleHandler.Instance.OnConditianalActionAdded -= OnConditianalActionAdded;
        BattleHandler.Instance.OnLocalEffectsReset -= OnLocalEffectsReset;
        BattleHandler.Instance.OnUnitHealthChanged -= Instance_OnUnitHealthChanged;
        BattleHandler.Instance.OnUnitRevived -= Instance_OnUnitRevived;
        BattleHandler.Instance.OnBattleStarted -= Instance_OnBattleStarted;
        BattleHandler.Instance.OnLocationAttributeChanged -= Instance_OnLocationAttributeChanged;
    }

    /// <summary>
    /// Replaces every list, which drops all registrations and the while-active bookkeeping. The old
    /// entries are discarded without going through OnConditionCasterAndActionEvaluated, so this
    /// method makes no removeEffect call. The while-active lists get this controller as their owner
    /// reference.
    /// </summary>
    public void reset()
    {
        conditionsByTrigger = new Dictionary<ActionConditionTrigger, ConditionCasterAndActionList> {
            { ActionConditionTrigger.OnDeath, new ConditionCasterAndActionList() },
            { ActionConditionTrigger.OnCrit, new ConditionCasterAndActionList()},
            { ActionConditionTrigger.OnAbility, new ConditionCasterAndActionList() },
            { ActionConditionTrigger.OnOnEffectWithTarget, new ConditionCasterAndActionList() },
            { ActionConditionTrigger.OnRace, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnClass, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnEnemies, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnFriendlies, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnHealth, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnCooldown, new ConditionCasterAndActionWhileActiveList(this) },
            { ActionConditionTrigger.OnEffect, new ConditionCasterAndActionWhileActiveList(this)},
            { ActionConditionTrigger.OnElitness, new ConditionCasterAndActionWhileActiveList(this)},
            { ActionConditionTrigger.OnLocation, new ConditionCasterAndActionWhileActiveList(this)}
        };
    }

    /// <summary>
    /// The list reuses an entry that has the same action Id and owner instead of adding a second
    /// one. An OnDeath condition aimed at Self is marked as able to fire while its owner is dead,
    /// because that death is the very event that triggers it.
    /// </summary>
    public void addConditionalAction(ActionConditionTrigger trigger, BattleSlotBase owner, Saga.Database.Entities.Action action, ActionCondition condition)
    {
        var cca = conditionsByTrigger[trigger].addConditionCasterAndActionOrAppendCaster(condition, action, owner);
        if (trigger == ActionConditionTrigger.OnDeath && condition.target == ActionConditionTarget.Self)
        {
            cca.canApplyByDead = true;
        }
    }

    /// <summary>
    /// An entry is removed only when the condition, the action and the owner all compare equal with
    /// ==. A call with a different but equivalent condition object leaves the entry in place.
    /// </summary>
    public void removeConditionalAction(ActionConditionTrigger trigger, BattleSlotBase owner, Saga.Database.Entities.Action action, ActionCondition condition)
    {
        if (debug)
        {
            Debug.LogErrorFormat("Removing condition {0} with action {1} to {2}", trigger.ToString(), LocalLang.findTextWithStringId(action.getTitleId()), LocalLang.findTextWithStringId(owner.Entity.Name));
        }
        conditionsByTrigger[trigger].removeActionsWithOwner(condition, action, owner);
    }

    /// <summary>
    /// Applies every OnDeath entry that fires and returns the largest power. For example, entries
    /// returning 12 and 30 give 30, and no firing entries give 0.
    /// </summary>
    public float checkOnDeath(BattleSlotBase unit)
    {
        float power = 0f;
        if (debug)
            Debug.Log("Checking on death...");

        // Checked entries are applied one after another, so each application runs after the
        // effects of the ones before it.
        var ccaList = conditionsByTrigger[ActionConditionTrigger.OnDeath].checkOnDeath(unit);
        foreach (var cca in ccaList)
        {
            power = Mathf.Max(power, applyConditionalAction(cca));
        }
        return power;
    }

    /// <summary>
    /// Same pattern as checkOnDeath: each entry that fires for this caster, target and action is
    /// applied, and the largest power is kept.
    /// </summary>
    public float checkOnAbility(BattleSlotBase caster, BattleSlotBase target, Saga.Database.Entities.Action action)
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[ActionConditionTrigger.OnAbility].checkOnAbility(caster, target, action);
        foreach (var cca in ccaList)
        {
            power = Mathf.Max(power, applyConditionalAction(cca));
        }
        return power;
    }

    /// <summary>
    /// Serves OnEffect conditions aimed at Target, which OnConditianalActionAdded reroutes to this
    /// trigger. They fire when the caster's main action lands on a target that carries the required
    /// effect.
    /// </summary>
    public float checkOnEffectWithTarget(BattleSlotBase caster, BattleSlotBase target)
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnOnEffectWithTarget)].checkOnEffect(caster, target);
        foreach (var cca in ccaList)
        {
            power = Mathf.Max(power, applyConditionalAction(cca));
        }
        return power;
    }

    /// <summary>
    /// The crit log goes through GameConsole and is not gated by the debug flag.
    /// </summary>
    public float checkOnCrit(BattleSlotBase unit)
    {
        float power = 0f;
        GameConsole.Log("Checking on crit...");

        var ccaList = conditionsByTrigger[ActionConditionTrigger.OnCrit].checkOnCrit(unit);
        foreach (var cca in ccaList)
        {
            power = Mathf.Max(power, applyConditionalAction(cca));
        }
        return power;
    }

    /// <summary>
    /// The state-trigger checks all return 0. Their effects are applied or removed inside the
    /// while-active list's evaluation callback while the check runs, so the returned list is not
    /// applied here. This check uses the caster field, which stays null until the first skill
    /// starts.
    /// </summary>
    public float checkOnEffect()
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnEffect)].checkOnEffect(caster);
        return power;
    }

    public float checkOnHealth()
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnHealth)].checkOnHealth();
        return power;
    }

    public float checkOnRace()
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnRace)].checkOnRace();
        return power;
    }

    public float checkOnClass()
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnClass)].checkOnClass();
        return power;
    }

    public float checkOnCooldown()
    {
        float power = 0f;
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnCooldown)].checkOnCooldown();
        return power;
    }

    /// <summary>
    /// Like the other state checks, it evaluates the entries for their side effects on the
    /// while-active list and returns a fixed 0.
    /// </summary>
    public float checkOnElitness()
    {
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnElitness)].checkOnEllitness();
        return 0f;
    }

    /// <summary>
    /// attributes is the value passed with the location event, and the list matches each entry's
    /// flags against it.
    /// </summary>
    public float checkOnLocation(LocationAttributes attributes)
    {
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnLocation)].checkOnLocation(attributes);
        return 0;
    }

    public float checkOnEnemies()
    {
        float power = 0f;

        // Compares the number of living enemies of each owner against the value in that entry's
        // condition.
        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnEnemies)].checkOnCount(Relation.Enemies);
        return power;
    }

    public float checkOnFriendlies()
    {
        float power = 0f;

        var ccaList = conditionsByTrigger[(ActionConditionTrigger.OnFriendlies)].checkOnCount(Relation.Friendly);
        return power;
    }

    /// <summary>
    /// Resolves a condition target relative to the condition owner. Allies and Enemies filter the
    /// given slots by their relation to the owner, Self yields just the owner, and Target yields
    /// selectedTarget. Any other target value yields an empty set, so "contains" tests on it fail.
    /// </summary>
    public static BattleSlots getTargetsToCheckForConditionalTarget(BattleSlots slots, ActionConditionTarget target, BattleSlotBase conditionOwner, BattleSlotBase triggerredUnit, BattleSlotBase selectedTarget)
    {
        BattleSlots returnSlots = new BattleSlots();
        switch (target)
        {
            case ActionConditionTarget.Allies:
                returnSlots = slots.WithRelation(conditionOwner.Relation, Relation.Friendly);
                break;
            case ActionConditionTarget.Enemies:
                returnSlots = slots.WithRelation(conditionOwner.Relation, Relation.Enemies);
                break;
            case ActionConditionTarget.Self:
                returnSlots.Append(conditionOwner);
                break;
            case ActionConditionTarget.Target:
                returnSlots.Append(selectedTarget);
                break;
        }

        // selectedTarget is null-checked for the log, but conditionOwner is dereferenced, so the
        // debug path needs a non-null owner.
        if (debug)
            Debug.LogFormat("--Targets for target {0}, owner {1} and selected {2} : {3}", target, conditionOwner.Title, selectedTarget != null ? selectedTarget.Title : null, returnSlots.ToString());

        return returnSlots;
    }

    /// <summary>
    /// Gives the same mapping as getTargetsToCheckForConditionalTarget, with the parameters in a
    /// different order. The state checks pass the owner as selected, so a Target condition resolves
    /// to the owner itself there.
    /// </summary>
    public static BattleSlots getTargetsForConditionalTarget(BattleSlots slots, BattleSlotBase owner, ActionConditionTarget target, BattleSlotBase selected)
    {
        BattleSlots returnSlots = new BattleSlots();
        switch (target)
        {
            case ActionConditionTarget.Allies:
                returnSlots = slots.WithRelation(owner.Relation, Relation.Friendly);
                break;
            case ActionConditionTarget.Enemies:
                returnSlots = slots.WithRelation(owner.Relation, Relation.Enemies);
                break;
            case ActionConditionTarget.Self:
                returnSlots.Append(owner);
                break;
            case ActionConditionTarget.Target:
                returnSlots.Append(selected);
                break;
        }

        if (debug)
            Debug.LogFormat("--Targets for target {0}, owner {1} and selected {2} : {3}", target, owner.Title, selected != null ? selected.Title : null, returnSlots.ToString());

        return returnSlots;
    }

    public void resetConditionalActionForDeadUnit(BattleSlotBase deadUnit)
    {
        var ccaList = conditionsByTrigger[ActionConditionTrigger.OnDeath];
        foreach (var cca in ccaList)
        {
            if (deadUnit == cca.owner && !cca.canApplyByDead)
            {
            }
        }

    }

    /// <summary>
    /// Applies one entry that has fired and returns the power reported by
    /// BattleSlotBase.applyActionForTargets. A dead owner cancels the action unless its one-shot
    /// dead permission is set. The main target is taken from the entry's stored target for Target
    /// conditions and chosen from the refined slots otherwise. The action then runs as a
    /// conditional skill type, and the effects it produced are stored on the entry.
    /// </summary>
    public float applyConditionalAction(ConditionCasterAndAction condition)
    {
        if (debug)
            Debug.LogError("-------------------------------------------------------------------");

        ApplyActionInfo aai = null;

        // The dead-owner permission is used up here. A second OnDeath trigger while the owner is
        // still dead returns 0 until Instance_OnUnitRevived sets the flag again.
        if (!condition.owner.Alive)
        {
            if (!condition.canApplyByDead)
            {
                if (debug)
                    Debug.LogErrorFormat("CANCELLED - APPLYING CONDITIONAL ACTION - OWNER IS DEAD");
                return 0f;
            }
            else
                condition.canApplyByDead = false;
        }

        // The candidate slots come from the action's own effect and stats, not from the slots that
        // satisfied the condition.
        BattleSlots castTargetSlots = BattleSlotBase.refineSlotsByAction(condition.action.Effect, condition.action.Stats);
        if (debug)
            Debug.LogErrorFormat("Executing conditional action {0} with action {1} to {2} from [{3}]", condition.condition.trigger.ToString(), LocalLang.findTextWithStringId(condition.action.getTitleId()), LocalLang.findTextWithStringId(condition.owner.Title), castTargetSlots.ToString());

        BattleSlotBase caster = condition.owner;
        // Target conditions use cca.target, which checkOnEffect stores before the secondary
        // checks. Every other condition type lets FindSelectedTarget pick from the refined slots
        // on the owner's behalf.
        BattleSlotBase main_target = condition.condition.target == ActionConditionTarget.Target ? condition.target : castTargetSlots.FindSelectedTarget(caster, condition.action, null, true);

        castTargetSlots = castTargetSlots.FindAffectedTargets(caster, condition.action, main_target, true);

        if (debug)
            Debug.LogErrorFormat("Applying conditional action with trigger {0} with action {1} by {2}({3}) on [{4}]", condition.condition.trigger.ToString(), LocalLang.findTextWithStringId(condition.action.getTitleId()), condition.owner.Title, condition.owner.Slot, castTargetSlots.ToString());

        // Type is changed on the result of Copy, not on condition.action, so the registered action
        // keeps its own Type for later triggers.
        var action = (Saga.Database.Entities.Action)condition.action.Copy(false, condition.action.Target);
        action.Type = SkillTypes.Conditional;

        // The level, relation and fraction come from the owner, so an action triggered by another
        // unit's death or crit is still applied with the owner's stats and allegiance.
        aai = ApplyActionInfo.New(action, condition.owner, castTargetSlots, false, false, BattleController.Instance.AllSlots, null, condition.owner.Entity.Level, condition.owner.Relation, condition.owner.Fraction, condition.action.getSkill());
        aai.trigger = condition.condition.trigger;
        aai.conditionAction = condition.condition;
        aai.conditionOwner = condition.owner;

        float power = BattleSlotBase.applyActionForTargets(aai);
        // Replaces, rather than merges, any effect list a while-active evaluation may have stored
        // on the same entry.
        condition.effects = aai.effects;
        return power;
    }

    public void setCaster(BattleSlotBase aCaster)
    {
        caster = aCaster;
    }

    public void setTarget(BattleSlotBase aTarget)
    {
        target = aTarget;
    }

    public void setSkill(SkillInfo aSkill)
    {
        skill = aSkill;
    }

    #region BH Events

    /// <summary>
    /// Fires after the main action is applied and drives OnOnEffectWithTarget entries. The target
    /// may have just received the effect the condition waits for.
    /// </summary>
    void Instance_OnMainActionApplied(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Saga.Database.Entities.Action action)
    {
        checkOnEffectWithTarget(caster, target);
    }

    void Instance_OnLocationAttributeChanged(LocationAttributes attribute)
    {
        checkOnLocation(attribute);
    }

    /// <summary>
    /// Re-arms the dead-owner permission on every OnDeath entry this unit owns, whatever that
    /// entry's condition target is. Without this, an entry used up during an earlier death could
    /// not fire after the unit is revived.
    /// </summary>
    void Instance_OnUnitRevived(BattleSlotBase unit)
    {
        var ccas = conditionsByTrigger[ActionConditionTrigger.OnDeath];
        foreach (var cca in ccas)
        {
            if (cca.owner == unit)
            {
                cca.canApplyByDead = true;
                if (debug)
                    GameConsole.LogWarningFormat("[ON RESURECTED] ON DEATH CanApplyByDead RESETTED for {0}", unit.Title);
            }
        }
    }

    /// <summary>
    /// Uses the killed unit, not the killer, as the unit whose death is checked.
    /// </summary>
    void Instance_OnUnitKilled(BattleSlotBase caster, BattleSlotBase target)
    {
        checkOnDeath(target);
    }

    /// <summary>
    /// Evaluates the state triggers once when the battle opens, so the while-active effects match
    /// the starting line-up before any unit dies or spawns. Location is not evaluated here; it is
    /// checked only on location events.
    /// </summary>
    void Instance_OnBattleStarted(Relation turn)
    {
        checkOnFriendlies();
        checkOnEnemies();
        checkOnHealth();
        checkOnClass();
        checkOnRace();
        checkOnElitness();
        checkOnCooldown();
        checkOnEffect();
    }

    void OnLocalEffectsReset()
    {
    }

    /// <summary>
    /// Only the first condition decides which list an action joins, and the others are checked
    /// later as secondary conditions. OnEffect aimed at Target is moved to the event-style
    /// OnOnEffectWithTarget list, so it fires once per applied main action instead of toggling an
    /// effect while the condition holds.
    /// </summary>
    void OnConditianalActionAdded(ApplyActionInfo info)
    {
        if (info.action.HasCondition)
        {
            if (info.action.Conditions[0].trigger == ActionConditionTrigger.OnEffect
                && info.action.Conditions[0].target == ActionConditionTarget.Target)
            {
                addConditionalAction(ActionConditionTrigger.OnOnEffectWithTarget, info.caster, info.action, info.action.Conditions[0]);
            }
            else
            {
                addConditionalAction(info.action.Conditions[0].trigger, info.caster, info.action, info.action.Conditions[0]);
            }
        }
    }

    void OnTurnStarted(Relation relation)
    {

    }

    void OnWaveStarted(int index, Relation turn)
    {
    }

    /// <summary>
    /// A health change re-evaluates only the health trigger. The count, class and other state
    /// triggers wait for a death, spawn or battle start.
    /// </summary>
    void Instance_OnUnitHealthChanged(BattleSlotBase caster, BattleSlotBase target)
    {
        checkOnHealth();
    }

    /// <summary>
    /// A death can change unit counts and the classes, races, elitness, cooldowns and effects
    /// present among living units. Health is left to Instance_OnUnitHealthChanged.
    /// </summary>
    void OnUnitDied(BattleSlotBase unit)
    {
        checkOnFriendlies();
        checkOnEnemies();
        checkOnClass();
        checkOnRace();
        checkOnElitness();
        checkOnCooldown();
        checkOnEffect();
    }

    /// <summary>
    /// Mirrors OnUnitDied, because a new unit changes the same sets of living slots.
    /// </summary>
    void OnUnitSpawn(BattleSlotBase unit)
    {
        checkOnFriendlies();
        checkOnEnemies();
        checkOnClass();
        checkOnRace();
        checkOnElitness();
        checkOnCooldown();
        checkOnEffect();
    }

    /// <summary>
    /// Stores the skill context that checkOnEffect() and other readers of these fields see until
    /// the next skill starts.
    /// </summary>
    void OnSkillPerformStarted(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill)
    {
        setCaster(caster);
        setTarget(target);
        setSkill(skill);
    }

    void OnMainActionStarted(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Saga.Database.Entities.Action action)
    {
    }

	void Instance_OnMainActionAppliedOnTarget(BattleSlotBase caster, BattleSlotBase target, SkillInfo skill, Saga.Database.Entities.Action action)
	{
		checkOnAbility(caster, target, action);
	}

    /// <summary>
    /// Checks the Crit bit with a mask, so the flag can carry other bits at the same time. The unit
    /// passed to the crit check is the caster that scored the crit.
    /// </summary>
    void OnActionPerformed(BattleSlotBase caster, BattleSlotBase target, Saga.Database.Entities.Action action, SkillPerformFlag flag, float power)
    {
        if ((flag & SkillPerformFlag.Crit) == SkillPerformFlag.Crit)
        {
            checkOnCrit(caster);
        }
    }

    void OnEffectAdded(Effect effect, BattleSlotBase target)
    {
    }

    void OnEffectRemoved(Effect effect, BattleSlotBase target)
    {
    }

    #endregion

    #region Inner Classes
    /// <summary>
    /// Base list for event triggers. Each check builds a new list of the entries that fired and
    /// calls OnConditionCasterAndActionEvaluated with true or false for each entry, which does
    /// nothing here and drives effect toggling in the while-active subclass. controller is assigned
    /// only by the subclass constructor.
    /// </summary>
    public class ConditionCasterAndActionList : List<ConditionCasterAndAction>
    {
        public BattleConditionsController controller;
        public ConditionCasterAndActionList()
        {
        }

        public virtual void OnConditionCasterAndActionEvaluated(ConditionCasterAndAction cca, bool value)
        {
        }

        /// <summary>
        /// Fires an entry when the dead unit belongs to that entry's target set, seen from its
        /// owner, and its secondary conditions pass.
        /// </summary>
        public ConditionCasterAndActionList checkOnDeath(BattleSlotBase unit)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {
                // The dead unit is added to a fresh result of Copy, not to AllSlots, so the unit
                // is always among the candidates while the shared collection stays untouched. The
                // copy is rebuilt for each entry.
                BattleSlots battleSlots = BattleController.Instance.AllSlots.Copy();
                battleSlots.Add(unit);
                BattleSlots targets = getTargetsToCheckForConditionalTarget(battleSlots, cca.condition.target, cca.owner, unit, null);
                // An Allies condition does not fire on its owner's own death. For example, a unit
                // with "when an ally dies" does not trigger itself by dying.
                if (cca.condition.target == ActionConditionTarget.Allies && cca.owner == unit)
                    targets.Remove(unit);

                if (targets.Contains(unit))
                {
                    // For death checks, the secondary conditions treat the owner, not the dead
                    // unit, as the triggering unit, and no target is selected.
                    if (evaluateSecondaryConditions(battleSlots, cca, cca.owner, null))
                    {
                        triggeredList.Add(cca);
                        OnConditionCasterAndActionEvaluated(cca, true);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// An entry fires when its skill subtype is None or equals the action's subtype, the caster
        /// belongs to the entry's target set around the owner, and the secondary conditions pass.
        /// Target conditions are resolved against the ability's target. Entries that fail the first
        /// two tests get no evaluation callback, which the plain list ignores anyway.
        /// </summary>
        public ConditionCasterAndActionList checkOnAbility(BattleSlotBase caster, BattleSlotBase target, Saga.Database.Entities.Action action)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();

            if (debug)
                Debug.LogErrorFormat("CHECKING ON ABILITY: CASTER: {0} TARGET: {1} ACTION: {2}", caster.Title, target.Title, LocalLang.findTextWithStringId(action.getTitleId()));

            foreach (var cca in this)
            {
                if (debug)
                    Debug.LogErrorFormat("--CHECKING CCA: {0}", cca.owner.Title);

                if ((cca.condition.skill == SkillSubTypes.None) || (cca.condition.skill == action.SubType))
                {
                    BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, target);
                    if (targets.Contains(caster))
                    {
                        if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, caster, target))
                        {
                            triggeredList.Add(cca);
                            OnConditionCasterAndActionEvaluated(cca, true);
                        }
                        else
                            OnConditionCasterAndActionEvaluated(cca, false);
                    }
                    else if (debug)
                        Debug.LogErrorFormat("--NOT PASSED: SLOTS TO CHECK {0} DON'T CONTAIN: {1}", targets.ToString(), caster.Title);
                }
                else if (debug)
                    Debug.LogErrorFormat("--NOT PASSED: SKILL: {0}, SAME: {1}", cca.condition.skill, cca.condition.skill == action.SubType);
            }
            return triggeredList;
        }

        /// <summary>
        /// Has two paths. A Target condition with a selected target fires only when the owner is
        /// the caster and the selected target holds the effect subtype stored in condition.skill.
        /// Any other condition fires when the caster belongs to the target set and some slot in
        /// that set holds the effect.
        /// </summary>
        public ConditionCasterAndActionList checkOnEffect(BattleSlotBase actualCasterWithOnEffectCondition, BattleSlotBase selectedTarget)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {

                if (debug)
                    Debug.LogWarningFormat("-- CHECKING ON EFFECT FOR {0}", cca.owner.ToString());

                bool hasEffectTrigger = false;
                BattleSlots battleslots = BattleController.Instance.AllSlots.Alive();
                // A Target condition reached with a null selectedTarget falls to the second path,
                // where the Target set contains a null entry.
                if (cca.condition.target == ActionConditionTarget.Target && selectedTarget != null)
                {
                    if (debug)
                        Debug.Log("CHECKING ON EFFECT - WITH TARGET!");

                    if (cca.owner == actualCasterWithOnEffectCondition)
                    {
                        if (selectedTarget.effects.hasEffect(cca.condition.skill))
                        {
                            hasEffectTrigger = true;
                        }
                        else
                        if (debug)
                            Debug.LogFormat("SKIPPING OWNER {0} AND TARGET {1} AS IT HAS NO {2}", cca.owner.Title, selectedTarget.Title, cca.condition.skill);
                    }
                    else
                    if (debug)
                        Debug.LogFormat("SKIPPING OWNER {0} AS IT ISN'T THE CASTER", cca.owner.Title);
                }
                else
                {
                    // This requires the caster to be in the set, but the effect may sit on any
                    // slot in it, not necessarily on the caster.
                    BattleSlots targets = getTargetsToCheckForConditionalTarget(battleslots, cca.condition.target, cca.owner, actualCasterWithOnEffectCondition, selectedTarget);
                    if (debug)
                        Debug.Log("EFFECT WITHOUT TARGET FOUND!");

                    if (targets.Contains(actualCasterWithOnEffectCondition))
                    {
                        if (checkSlotsContainEffect(targets, cca.condition.skill))
                        {
                            hasEffectTrigger = true;
                        }
                    }
                }
                if (hasEffectTrigger)
                {
                    // Stored before the secondary checks and kept even when they fail.
                    // applyConditionalAction uses it as the main target of Target conditions.
                    cca.target = selectedTarget;
                    if (evaluateSecondaryConditions(battleslots, cca, actualCasterWithOnEffectCondition, selectedTarget))
                    {
                        if (debug)
                            Debug.Log("ADDED EFFECT TO LIST");
                        triggeredList.Add(cca);
                        OnConditionCasterAndActionEvaluated(cca, true);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// The owner is passed as the selected unit, so a Target condition behaves like Self. The
        /// entry fires when the unit that scored the crit is in the owner's target set.
        /// </summary>
        public ConditionCasterAndActionList checkOnCrit(BattleSlotBase unit)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, cca.owner);
                if (targets.Contains(unit))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        triggeredList.Add(cca);
                        OnConditionCasterAndActionEvaluated(cca, true);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// State version used by the OnEffect while-active list. The unit passed in must belong to
        /// the entry's target set, and some slot in that set must carry the effect subtype stored
        /// in condition.skill.
        /// </summary>
        public ConditionCasterAndActionList checkOnEffect(BattleSlotBase actualCasterWithOnEffectCondition)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {
                BattleSlots battleslots = BattleController.Instance.AllSlots.Alive();
                BattleSlots targets = getTargetsToCheckForConditionalTarget(battleslots, cca.condition.target, cca.owner, actualCasterWithOnEffectCondition, null);
                if (targets.Contains(actualCasterWithOnEffectCondition) && checkSlotsContainEffect(targets, cca.condition.skill))
                {
                    if (evaluateSecondaryConditions(battleslots, cca, actualCasterWithOnEffectCondition, null))
                    {
                        triggeredList.Add(cca);
                        OnConditionCasterAndActionEvaluated(cca, true);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// Fires when any living slot in the owner's target set has the condition's race. Because
        /// the owner is passed as the selected unit, Target means the owner.
        /// </summary>
        public ConditionCasterAndActionList checkOnRace()
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, cca.owner);
                if (targets.Count > 0 && checkSlotsContainRace(targets, cca.condition.race))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }

                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }

            return triggeredList;
        }

        /// <summary>
        /// Same shape as checkOnRace, matching on Entity.Class against condition.classes.
        /// </summary>
        public ConditionCasterAndActionList checkOnClass()
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, cca.owner);
                if (targets.Count > 0 && checkSlotsContainClass(targets, cca.condition.classes))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// Fires when any slot in the target set has an ActualCooldown that satisfies the operator
        /// against the value. For example, Less with value 1 fires when some slot's cooldown is 0.
        /// </summary>
        public ConditionCasterAndActionList checkOnCooldown()
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, cca.owner);
                if (targets.Count > 0 && checkSlotsContainCooldown(targets, cca.condition.value, cca.condition.coperator))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }

            return triggeredList;
        }

        /// <summary>
        /// Uses checkSlotsContainEllitnes, which skips slots that are not monsters and requires an
        /// exact bossType match. The secondary OnElitness check uses the condition's operator
        /// instead.
        /// </summary>
        public ConditionCasterAndActionList checkOnEllitness()
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(allAliveInBattleSlots, cca.owner, cca.condition.target, cca.owner);
                if (targets.Count > 0 && checkSlotsContainEllitnes(targets, cca.condition.elitness))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }

            return triggeredList;
        }

        /// <summary>
        /// condition.value is read as a LocationAttributes bit mask. The entry fires when it shares
        /// any bit with the attributes passed in: a mask of 0b0110 against 0b0100 fires, and
        /// against 0b1001 it does not. A later event whose attributes share no bit deactivates the
        /// entry.
        /// </summary>
        public ConditionCasterAndActionList checkOnLocation(LocationAttributes attributes)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {
                LocationAttributes attrValue = (LocationAttributes)cca.condition.value;
                if ((attributes & attrValue) != 0)
                {
                    var battleSlots = BattleController.Instance.AllSlots.Alive();
                    if (evaluateSecondaryConditions(battleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }

            return triggeredList;
        }
        /// <summary>
        /// Counts living slots with the given relation to each entry's owner and compares that
        /// count with condition.value. For example, Less with value 2 fires once only one enemy
        /// remains alive.
        /// </summary>
        public ConditionCasterAndActionList checkOnCount(Relation relation)
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();

            if (debug)
                Debug.LogFormat("Checking ON " + relation.ToString() + "COUNT...");

            BattleSlots allAliveInBattleSlots = BattleController.Instance.AllSlots.Alive();
            foreach (var cca in this)
            {
                BattleSlots relationTargets = allAliveInBattleSlots.WithRelation(cca.owner.Relation, relation);
                if (evaluate(relationTargets.Count, cca.condition.value, cca.condition.coperator))
                {
                    if (evaluateSecondaryConditions(allAliveInBattleSlots, cca, cca.owner, null))
                    {
                        OnConditionCasterAndActionEvaluated(cca, true);
                        triggeredList.Add(cca);
                    }
                    else
                    {
                        OnConditionCasterAndActionEvaluated(cca, false);
                    }
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }
            return triggeredList;
        }

        /// <summary>
        /// Unlike the other checks, the health check does not run evaluateSecondaryConditions, so
        /// the conditions after the first are ignored for OnHealth entries.
        /// </summary>
        public ConditionCasterAndActionList checkOnHealth()
        {
            ConditionCasterAndActionList triggeredList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {
                BattleSlots targets = getTargetsForConditionalTarget(BattleController.Instance.AllSlots.Alive(), cca.owner, cca.condition.target, cca.owner);
                if (checkSlotsHealth(targets, cca.condition.value, cca.condition.coperator))
                {
                    OnConditionCasterAndActionEvaluated(cca, true);
                    triggeredList.Add(cca);
                }
                else
                {
                    OnConditionCasterAndActionEvaluated(cca, false);
                }
            }

            return triggeredList;
        }

        /// <summary>
        /// True when any slot carries an effect of the given subtype, and false for an empty set.
        /// </summary>
        bool checkSlotsContainEffect(BattleSlots slots, SkillSubTypes type)
        {
            foreach (var slot in slots)
            {
                if (slot.effects.hasEffect(type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Slots whose AsMonster is not set are skipped before Unit is read. The enum value is
        /// compared to bossType as an int.
        /// </summary>
        bool checkSlotsContainEllitnes(BattleSlots slots, Ellitness eli)
        {
            foreach (var slot in slots)
            {
                if (slot.AsMonster && slot.AsMonster.Unit.bossType == (int)eli)
                    return true;
            }
            return false;
        }

        bool checkSlotsContainClass(BattleSlots slots, Classes value)
        {
            foreach (var slot in slots)
            {
                if (slot.Entity.Class == value)
                    return true;
            }
            return false;
        }

        bool checkSlotsContainRace(BattleSlots slots, Races value)
        {
            foreach (var slot in slots)
            {
                if (slot.Entity.Race == value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when any slot's ActualCooldown satisfies the operator against the value.
        /// </summary>
        bool checkSlotsContainCooldown(BattleSlots slots, int value, CompareOperator op)
        {
            foreach (var slot in slots)
            {
                if (evaluate(slot.ActualCooldown, value, op))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares each slot's health as a whole-number percentage with the value. For 37 of 120
        /// health the ratio is 30.83%, which rounds to 31: Less 30 is false and Equals 31 is true.
        /// A TotalHealth of 0 gives a float division with a non-finite or NaN result instead of an
        /// exception.
        /// </summary>
        bool checkSlotsHealth(BattleSlots slots, int value, CompareOperator op)
        {
            if (debug)
                Debug.LogErrorFormat("-- Checking OnHealth for [{0}]...", slots.ToString());

            foreach (var slot in slots)
            {
                float actualHealth = Mathf.RoundToInt(((float)slot.ActiveHealth / (float)slot.TotalHealth) * 100f);
                float compareValue = value;
                if (evaluate(actualHealth, compareValue, op))
                {
                    if (debug)
                        Debug.LogErrorFormat("{0} {1} {2} = {3} / {4}", actualHealth, op.ToString(), compareValue, true, slot.Title);
                    return true;
                }
                else
                {
                    if (debug)
                        Debug.LogErrorFormat("{0} {1} {2} = {3} / {4}", actualHealth, op.ToString(), compareValue, false, slot.Title);
                }
            }
            return false;
        }

        /// <summary>
        /// The first condition is the one that placed the entry on its trigger list, so checking
        /// starts at index 1. All later conditions must pass, and an action with a single condition
        /// always passes.
        /// </summary>
        bool evaluateSecondaryConditions(BattleSlots characters, ConditionCasterAndAction cca, BattleSlotBase actualCasterWithOnEffectCondition, BattleSlotBase selectedTarget)
        {
            for (int i = 1; i < cca.action.Conditions.Count; i++)
            {
                if (!evaluateSecondaryConditionalAction(cca.action.Conditions[i], characters, cca.owner, actualCasterWithOnEffectCondition, selectedTarget))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each trigger has its own rule. Class, cooldown, effect, elitness, race and health pass
        /// when any slot in the resolved target set matches, while the enemy and friendly counts
        /// ignore ac.target and count living slots relative to the owner. Any trigger not handled
        /// here, such as OnDeath or OnLocation, does not restrict the result.
        /// </summary>
        bool evaluateSecondaryConditionalAction(ActionCondition ac, BattleSlots characters, BattleSlotBase owner, BattleSlotBase triggerredUnit, BattleSlotBase selectedTarget)
        {
            if (ac.trigger == ActionConditionTrigger.OnClass)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var unit in targets)
                {
                    if (unit.Entity.Class == ac.classes)
                    {
                        return true;
                    }
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnCooldown)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var unit in targets)
                {
                    if (evaluate(unit.ActualCooldown, ac.value, ac.coperator))
                    {
                        return true;
                    }
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnEffect)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var slot in targets)
                {
                    if (slot.effects.hasEffect(ac.skill))
                    {
                        return true;
                    }
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnElitness)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var unit in targets)
                {
                    // Fraction is tested first, so AsMonster is read only for monster slots.
                    // bossType is compared with the operator here, while the primary elitness
                    // check uses exact equality.
                    if (unit.Fraction == Fractions.Monster && evaluate(unit.AsMonster.Unit.bossType, ac.value, ac.coperator))
                    {
                        return true;
                    }
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnRace)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var unit in targets)
                {
                    if (unit.Entity.Race == ac.race)
                    {
                        return true;
                    }
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnEnemies)
            {
                // Alive() is applied again, so a caller that passes slots that include dead units,
                // as checkOnDeath does, still gets a count of living units only.
                BattleSlots targets = characters.Alive().WithRelation(owner.Relation, Relation.Enemies);
                if (evaluate(targets.Count, ac.value, ac.coperator))
                {
                    return true;
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnFriendlies)
            {
                BattleSlots targets = characters.Alive().WithRelation(owner.Relation, Relation.Friendly);
                if (evaluate(targets.Count, ac.value, ac.coperator))
                {
                    return true;
                }
                return false;
            }

            if (ac.trigger == ActionConditionTrigger.OnHealth)
            {
                BattleSlots targets = getTargetsToCheckForConditionalTarget(characters, ac.target, owner, triggerredUnit, selectedTarget);
                foreach (var slot in targets)
                {
                    // Uses the unrounded ratio against value/100. A slot at 37 of 120 health gives
                    // 0.3083, so Equals 31 fails here even though the primary health check rounds
                    // to 31 and passes.
                    if (evaluate((float)slot.ActiveHealth / (float)slot.TotalHealth, ac.value / 100f, ac.coperator))
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Int arguments are widened to float, and Equals is an exact float comparison. An operator
        /// not listed in the switch yields false.
        /// </summary>
        bool evaluate(float a, float b, CompareOperator o)
        {
            bool result = false;
            switch (o)
            {
                case CompareOperator.Equals:
                    result = (a == b);
                    break;
                case CompareOperator.Less:
                    result = (a < b);
                    break;
                case CompareOperator.Greater:
                    result = (a > b);
                    break;
                case CompareOperator.NotEquals:
                    result = (a != b);
                    break;

            }
            if (debug)
                Debug.LogErrorFormat("Evaluate {0} {1} {2} = {3}", a, o, b, result);
            return result;
        }

        /// <summary>
        /// Matching entries are collected first and removed afterwards, because removing from a
        /// List&lt;T&gt; inside its own foreach throws InvalidOperationException. The evaluation
        /// hook is not called, so activeList and any effects applied by an active entry are left as
        /// they are.
        /// </summary>
        public void removeActionsWithOwner(ActionCondition condition, Saga.Database.Entities.Action action, BattleSlotBase owner)
        {
            ConditionCasterAndActionList removeList = new ConditionCasterAndActionList();
            foreach (var cca in this)
            {
                if (cca.condition == condition && cca.action == action && cca.owner == owner)
                {
                    removeList.Add(cca);
                }
            }
            foreach (var cca in removeList)
            {
                this.Remove(cca);
            }
        }

        /// <summary>
        /// Matches on action Id alone, so with several owners of the same action it returns
        /// whichever was registered first. It returns null when there is no match.
        /// </summary>
        public ConditionCasterAndAction findByCasterAction(Saga.Database.Entities.Action action)
        {
            foreach (var cca in this)
            {
                if (cca.action.Id == action.Id)
                    return cca;
            }
            return null;
        }

        /// <summary>
        /// The lookup key is action Id plus owner. When an entry already exists it is returned with
        /// its original condition, and the condition passed in is not applied to it.
        /// </summary>
        public ConditionCasterAndAction addConditionCasterAndActionOrAppendCaster(ActionCondition condition, Saga.Database.Entities.Action action, BattleSlotBase owner)
        {
            ConditionCasterAndAction cca = this.Find((x) => { return x.action.Id == action.Id && x.owner == owner; });
            if (cca == null)
            {
                cca = ConditionCasterAndAction.create(condition, action, owner);
                this.Add(cca);
            }
            else
            {
                if (!cca.owners.Contains(owner))
                    cca.owners.Add(owner);
            }

            return cca;
        }

    }

    /// <summary>
    /// List for state triggers. Each evaluation compares the new result with the entry's Active
    /// flag: a change from false to true adds the entry to activeList and applies the action as an
    /// effect on the owner, and a change from true to false removes it and removes the stored
    /// effects. The same result twice in a row changes nothing.
    /// </summary>
    public class ConditionCasterAndActionWhileActiveList : ConditionCasterAndActionList
    {
        public ConditionCasterAndActionList activeList = new ConditionCasterAndActionList();

        public ConditionCasterAndActionWhileActiveList(BattleConditionsController ctrl)
        {
            this.controller = ctrl;
        }

        public override void OnConditionCasterAndActionEvaluated(ConditionCasterAndAction cca, bool value)
        {
            base.OnConditionCasterAndActionEvaluated(cca, value);
            if (debug)
                Debug.LogErrorFormat("OnConditionCasterAndActionEvaluated - {0}: {1} / {2}", cca.owner.Title, cca.Active, value);

            if (cca.Active != value)
            {
                if (value)
                {
                    activeList.Add(cca);

                    // The owner is both caster and target of this effect. A null result records
                    // nothing, and the entry still becomes active.
                    var eff = cca.owner.applyEffect(cca.action, cca.owner, cca.action.ApplyEffectImmediate, BattleController.Instance.AllSlots, null,
                        cca.owner.Relation, cca.owner.Fraction, cca.owner.Entity.Level, false, false);

                    if (eff != null)
                    {
                        if (cca.effects == null)
                        {
                            cca.effects = new EffectList();
                        }

                        // The Contains check keeps a repeated activation from recording the same
                        // effect twice.
                        if (!cca.effects.Contains(eff))
                            cca.effects.Add(eff);
                    }
                }
                else
                {
                    // cca.effects is not cleared after its effects are removed, so the list still
                    // holds them on the next activation and the Contains check runs against them.
                    activeList.Remove(cca);
                    if (cca.effects != null)
                    {
                        foreach (var eff in cca.effects)
                        {
                            cca.owner.removeEffect(eff);
                        }
                    }
                }

            }
            // Set after the comparison, so the comparison always sees the previous evaluation's
            // result.
            cca.Active = value;
        }
    }

    /// <summary>
    /// One registration of an action under a condition for an owner. The controller and the lists
    /// keep their runtime state here: whether the condition currently holds, the chosen target, the
    /// effects produced and the dead-owner permission.
    /// </summary>
    public class ConditionCasterAndAction
    {
        public ActionCondition condition;
        public BattleSlotBase owner;
        public bool Active = false;
        /// <summary>
        /// Computed from the trigger instead of stored. It is true for the event-style triggers
        /// that fire once per event, including OnEffect aimed at Target.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return condition.trigger == ActionConditionTrigger.OnDeath
                    || condition.trigger == ActionConditionTrigger.OnAbility
                    || condition.trigger == ActionConditionTrigger.OnCrit
                    || condition.trigger == ActionConditionTrigger.OnOnEffectWithTarget
                    || (condition.trigger == ActionConditionTrigger.OnEffect && condition.target == ActionConditionTarget.Target);
            }
        }

        /// <summary>
        /// Written by the targeted checkOnEffect and read by applyConditionalAction when the
        /// condition target is Target.
        /// </summary>
        public BattleSlotBase target;
        public BattleSlots owners;
        public Saga.Database.Entities.Action action;
        /// <summary>
        /// Filled in two ways: replaced as a whole by applyConditionalAction, and added to by the
        /// while-active evaluation hook.
        /// </summary>
        public EffectList effects;
        /// <summary>
        /// Lets an entry fire once while its owner is dead. It is set at registration for OnDeath
        /// conditions aimed at Self, cleared when used, and set again on revive.
        /// </summary>
        public bool canApplyByDead = false;

        public ConditionCasterAndAction()
        {

        }

        /// <summary>
        /// Creates the owners collection only when it is null, so calling init again adds the owner
        /// once more without dropping earlier owners.
        /// </summary>
        public void init(ActionCondition acondition, Saga.Database.Entities.Action aaction, BattleSlotBase aowner)
        {
            owner = aowner;
            action = aaction;
            condition = acondition;
            if (owners == null)
            {
                owners = new BattleSlots();
            }
            owners.Add(aowner);
        }

        public static ConditionCasterAndAction create(ActionCondition condition, Saga.Database.Entities.Action action, BattleSlotBase owner)
        {
            ConditionCasterAndAction cca = new ConditionCasterAndAction();
            cca.init(condition, action, owner);
            return cca;
        }

        /// <summary>
        /// Searches the whole owners collection, including the primary owner, and returns the first
        /// living one through the out parameter, or null when none is alive.
        /// </summary>
        public bool hasOtherCastersAlive(out BattleSlotBase firstAliveCaster)
        {
            firstAliveCaster = owners.Find((x) => { return x.Alive == true; });
            return firstAliveCaster != null;
        }
    }
    #endregion
}
