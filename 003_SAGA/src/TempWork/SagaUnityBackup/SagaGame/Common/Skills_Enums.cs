/*
 * Six plain, non-flag enums for skill type, subtype, affected stat, effect, special trait and
 * visual effect. Four of them list their own names first, so those names number from 0 in order,
 * and then add alias names that reuse those values. An alias is only another name for the same
 * integer, so comparisons and stored values cannot tell it from its target. Apart from
 * SkillVisualEffect and the explicit Empty, UNDEFINED and None entries, the numbering is
 * positional.
 */
using System;

namespace Saga.Common
{
    /// <summary>
    /// Auto-numbered from None 0 to LevelUp 16; Active and ACTIVE_SKILL equal Skill (1), and
    /// Passive and PERK equal Perk (2).
    /// </summary>
    public enum SkillTypes { None, Skill, Perk, Potion, Trap, Player, Equippment, Environment, BERSERK, ALIMENT, Boost, Buff, DeBuff, Conditional, Focus, Global, LevelUp, BOOST = Boost, Active = Skill, ACTIVE_SKILL = Skill, PERK = Perk, Passive = Perk }
    /// <summary>
    /// Physical is the same value as Strike (1).
    /// </summary>
    public enum SkillSubTypes { None, Strike, Spell, Technique, Curse, Blessing, Physical = Strike }
    /// <summary>
    /// Numbering is positional, so inserting a name before the alias block shifts every later
    /// member, and any integer already stored for them would then mean a different stat.
    /// </summary>
    public enum SkillStats
    {
        None, STR, INT, DEX, VIT,
        Cooldown, HP, DamageReduction,
        CritChance, CritChanceMultiplier, MissChance, EffectBlessing, EffectCurse, EffectTechnique, AllAbilities,
        AbilityStrike,AbilitySpell,AbilityTechnique,AbilityCurse,AbilityBlessing,
        StrikeResistance, SpellResistance, TechniqueResistance, CurseResistance,
        Gold, Experience, Items, EvadeChance, BlockChance, StatsExceptVIT, AllResistances, EffectTrap,
        /// <summary>
        /// AGIL (33) and SPD (34) are separate values, and PhysicalDmgPercent is its own entry,
        /// distinct from the PhysicalDmg alias below.
        /// </summary>
        Charge, AGIL, SPD, RechargeTime, Power, PhysicalDmgPercent, EndHealth, STATUS, TrapImmune, CooldownAdditionalBuff, CooldownAdditionalDebuff, Immunity_All, Immunity_Strike, Immunity_Spell, Immunity_Technique, Immunity_Curse, Immunity_Blessing, Immunity_Item,
        Freeze_All, Freeze_Strike, Freeze_Spell, Freeze_Technique, Freeze_Curse, Freeze_Blessing, Remove_Blessing, Remove_Curse, Remove_Tech, Remove_Focus,
        /// <summary>
        /// Speed aliases SPD (34), while AGIL keeps its own value; Health and VITAL_POINTS both
        /// resolve to HP (6).
        /// </summary>
        Empty = None, UNDEFINED = None, Health = HP, VITAL_POINTS = HP, Cool = Cooldown, CrCh = CritChance, CrMu = CritChanceMultiplier, MiCh = MissChance, EvCh = EvadeChance, BlCh = BlockChance, Speed = SPD,
        /// <summary>
        /// PhysicalDmg resolves to AbilityStrike (15) and MagicAbility to AbilitySpell (16), not to
        /// any percent or resistance stat.
        /// </summary>
        Ability_All = AllAbilities, Ability_Strike = AbilityStrike, PhysicalDmg = AbilityStrike, Ability_Spell = AbilitySpell, MagicAbility = AbilitySpell, Ability_Technique = AbilityTechnique, Ability_Curse = AbilityCurse, Ability_Blessing = AbilityBlessing,
        Resistance_Strike = StrikeResistance, Resistance_Physical = StrikeResistance, Resistance_Spell = SpellResistance, Resistance_Technique = TechniqueResistance, Resistance_Tech = TechniqueResistance, Resistance_Curse = CurseResistance,
        /// <summary>
        /// Coins and COIN_MODIFIER_BATTLE_END both resolve to Gold (24), and
        /// EXPERIENCE_MODIFIER_BATTLE_END to Experience (25).
        /// </summary>
        AllResistance = AllResistances, Resistance_All = AllResistances, Immunity_Physical = Immunity_Strike, Immunity_Tech = Immunity_Technique, Coins = Gold, COIN_MODIFIER_BATTLE_END = Gold, EXPERIENCE_MODIFIER_BATTLE_END = Experience,
    }
    /// <summary>
    /// Auto-numbered from None 0 to OTHER 25, so the order of the first four lines fixes every
    /// stored value.
    /// </summary>
    public enum SkillEffects
    {
        None, Restore, Damage, Increase, Decrease,
        FreezeAbilityType, ImmunityToAbilityType, Resurrect, MoveToFront, MoveToBack, MoveToSide,
        MoveToTargetsSide, Summon, Root, Remove, Reflect, Transform,
        BackLeft, BackRight, ResurrectSlot7, SummonAll, Silence, EnableRage, RefreshSelfCharge, Instant, OTHER,
        /// <summary>
        /// Heal names map to Restore (1), damage names to Damage (2), and buff or gain names to
        /// Increase (3).
        /// </summary>
        Empty = None, DAMAGE = Damage, DoDamage = Damage, DoHeal = Restore, DoHealHP = Restore, Regain = Restore, Gain = Increase, BUFF = Increase, DoBuff = Increase, boost = Increase,
        Reduce = Decrease, DEBUFF = Decrease, DoDebuff = Decrease, IMPAIR = Decrease, REVIVE = Resurrect, Revive = Resurrect, DoRevive = Resurrect, RevivePotion = Resurrect,
        /// <summary>
        /// REMOVE_POSITIVE_EFFECTS and REMOVE_NEGATIVE_EFFECTS both equal Remove (14), so the value
        /// alone cannot tell which kind of effect is removed.
        /// </summary>
        Freezed = FreezeAbilityType, Immunity = ImmunityToAbilityType, DoRoot = Root, ChangeFront = MoveToFront, ChangeBack = MoveToBack, REMOVE_POSITIVE_EFFECTS = Remove, REMOVE_NEGATIVE_EFFECTS = Remove,
    }
    /// <summary>
    /// No aliases here: Aimed is 1 and Eldritch is 6.
    /// </summary>
    public enum SkillSpecial { None, Aimed, Piercing, TrueStrike, Traumatizing, Foccused, Eldritch, }
    /// <summary>
    /// Every value is explicit from 0 to 34 and grouped by prefix, so an entry given a number
    /// already in use becomes an alias of that entry.
    /// </summary>
    public enum SkillVisualEffect
    {
        None = 0,
        // Melee damage, base physical
        Melee_damage_single_bladed = 1,
        Melee_damage_single_blunt = 2,
        Melee_damage_multiple_bladed = 3,
        Melee_damage_multiple_blunt = 4,
        Melee_damage_claws = 5,
        
            // Ranged/elemental damage, base physical
        Ranged_damage_single_arrow = 6,
        Ranged_damage_single_bolt = 7,
        Ranged_damage_single_bullet = 8,
        Ranged_damage_multiple_arrow = 9,
        Ranged_damage_multiple_bolt = 10,
        Ranged_damage_multiple_bullet = 11,
        
            // Magic damage
        Magic_damage_single_ice = 12,
        Magic_damage_single_fire = 13,
        Magic_damage_single_electricity = 14,
        Magic_damage_single_light = 15,
        Magic_damage_single_dark = 16,
        Magic_damage_single_arcane = 17,
        Magic_damage_single_poison_acid = 18,
        Magic_damage_multiple = 19,
        Magic_damage_over_time_fire = 20,
        Magic_damage_over_time_poison_acid = 21,

            // Healing
        Heal_single = 22,
        Heal_multiple = 23,
        
            // Debuff
        Debuff_armor_single = 24,
        Debuff_skill_single = 25,
        Debuff_attack_rate_single_root = 26,
        Debuff_attack_rate_single_blind_light = 27,
        Debuff_attack_rate_single_blind_dark = 28,
        Debuff_attack_rate_single_frozen = 29,
        Debuff_attack_rate_single_convulsions_from_electricity = 30,
        Debuff_any_multiple = 31,
        
            // Buff
        Buff_armor_single = 32,
        Buff_skill_single = 33,
        Buff_any_multiple = 34,
    }
}
