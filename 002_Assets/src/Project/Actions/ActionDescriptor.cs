/*
 * Bundles the skill to use, the slot casting it and the slot it targets into one value; the
 * parameterless constructor leaves all three null.
 */
using UnityEngine;

public class ActionDescriptor
{
    public SkillInfo skill;
    public BattleSlotBase caster;
    public BattleSlotBase target;

    public ActionDescriptor()
    {
        this.skill = null;
        this.caster = null;
        this.target = null;
    }

    public ActionDescriptor(SkillInfo aSkill, BattleSlotBase aCaster, BattleSlotBase aTarget)
    {
        this.skill = aSkill;
        this.caster = aCaster;
        this.target = aTarget;
    }
}
