using System;

// How an action went on its target; told to the listeners of BattleHandler.OnActionPerformed.
[Flags]
public enum SkillPerformFlag
{
    /// <summary>
    /// Flags combine. Default | Crit | Fatal is 1 + 1024 + 2048 = 3073, a critical hit that took
    /// the target's health to zero.
    /// </summary>
    None = 0,
    Default = 1 << 0,       // the action took place
    Main = 1 << 1,          // the skill's main action
    Selected = 1 << 2,      // on the target the caster chose
    Effect = 1 << 3,        // applied by a lasting effect
    Conditional = 1 << 4,   // applied when its condition triggered
    PlayerEffect = 1 << 5,  // a player's global effect
    Proc = 1 << 6,          // did not proc
    Resisted = 1 << 7,      // the target is immune
    Evaded = 1 << 8,
    Blocked = 1 << 9,
    Crit = 1 << 10,
    Fatal = 1 << 11,        // the target's health went to zero

    // older names of the same outcomes
    Critical = Crit,
    /// <summary>
    /// Each older name has the same bit as its partner, so testing either name gives the same
    /// answer.
    /// </summary>
    Missed = Evaded,
    ResistedDamage = Resisted,
    ResistedEffect = Proc
}
