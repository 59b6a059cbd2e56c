/*
 * Carries what one action application needs: the action, caster and targets, the caster's level,
 * relation and fraction, the condition details and the effects it produces. New fills the core
 * fields and turns a null previous into an empty BattleSlots. The condition, trigger, global and
 * flag fields are left for callers to set afterwards.
 */
using System;
using Saga;
using Saga.Common;
using Saga.Database.Entities;
using Action = Saga.Database.Entities.Action;

public class ApplyActionInfo
{
    public Action action;
    public BattleSlotBase caster;
    public BattleSlots targets;
    public bool isMainAction;
    public bool applyConditions;
    public BattleSlots characters;
    public BattleSlots previous;
    public SkillInfo skill;
    public SkillPerformFlag flag;

    public int casterLevel;
    public Relation casterRelation;
    public Fractions casterFraction;

    public BattleSlotBase conditionOwner;
    public ActionCondition conditionAction;
    public bool ignoreConditionCheck;

    public bool isGlobalAction;
    public ActionConditionTrigger trigger;

    public EffectList effects;

    public ApplyActionInfo()
    { }

    /// <summary>
    /// Reading returns the first effect, or null when the list is null or empty. Assigning appends
    /// instead of replacing, so setting A and then B stores both and still reads A.
    /// </summary>
    public Effect effect {
        get
        {
            if (effects != null && effects.Count > 0)
            {
                return effects[0];
            }
            else
            {
                return null;
            }
        }
        set
        {
            if (effects == null)
            { 
                // The list is created lazily, so effects stays null until something is added.
                effects = new EffectList();
            }
            effects.Add(value);
        }
    }

    public void AddEffect(Effect e)
    {
        if (effects == null)
        {
            effects = new EffectList();
        }

        effects.Add(e);
    }

    public static ApplyActionInfo New (Action action, BattleSlotBase caster, BattleSlots targets,
                                       bool isMainAction, bool applyConditions, BattleSlots characters,
                                       BattleSlots previous, int aCasterLevel, Relation aCasterRelation, Fractions aCasterFraction, SkillInfo aSkill = null)
    {
        // A null previous argument becomes a fresh empty BattleSlots, while aSkill may stay null.
        return new ApplyActionInfo
        {
            action = action,
            caster = caster,
            targets = targets,
            isMainAction = isMainAction,
            applyConditions = applyConditions,
            casterLevel = aCasterLevel,
            casterRelation = aCasterRelation,
            casterFraction = aCasterFraction,
            characters = characters,
            previous = (previous != null ? previous : new BattleSlots()),
            skill = aSkill
        };
    }
}
