using System;

namespace Saga.Common
{
    public enum SkillTypes { None, Skill, Perk, Potion, Trap, Player, Equippment, Environment }
    public enum SkillSubTypes { None, Strike, Spell, Technique, Curse, Blessing }
    public enum SkillStats
    {
        None, STR, INT, DEX, VIT,
        Cooldown, HP, DamageReduction,
        CritChance, CritChanceMultiplier, MissChance, EffectBlessing, EffectCurse, EffectTechnique, AllAbilities,
        AbilityStrike,AbilitySpell,AbilityTechnique,AbilityCurse,AbilityBlessing,
        StrikeResistance, SpellResistance, TechniqueResistance, CurseResistance,
        Gold, Experience, Items, EvadeChance, BlockChance, StatsExceptVIT, AllResistances, EffectTrap,
    }
    public enum SkillEffects
    {
        None, Restore, Damage, Increase, Decrease,
        FreezeAbilityType, ImmunityToAbilityType, Resurrect, MoveToFront, MoveToBack, MoveToSide,
        MoveToTargetsSide, Summon, Root, Remove, Reflect, Transform,
    }
    public enum SkillSpecial { None, Aimed, Piercing, TrueStrike, Traumatizing, Foccused, Eldritch, }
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
