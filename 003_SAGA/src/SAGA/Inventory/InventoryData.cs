/*
 * Declares the codes for equipment effects (who they target, when they fire and what they change),
 * equipment kinds, the eight equipment slots and key items. These are plain sequential enums
 * without [Flags]. Several have aliases that share a value with a main member, so either name
 * parses to the same number.
 */
using System;
using Saga.Database;

namespace Saga.Common
{
    public enum EquippmentEffectTarget
    {
        None = 0,
        Self = 1,
        Skill = 2,
        Enemies = 3,
        Friendly = 4,
        RandomFriendly = 5,
        RandomEnemy = 6,
        Random = 7
    }

    public enum EquippmentEffectCondition
    {
        None = 0,
        Attacked = 1,
        AttackedInFront = 2,
        SkillFrontUsed = 3,
        SkillSideUsed = 4,
        SkillBackUsed = 5,
        Every2Turns = 6,
        Every3Turns = 7,
        Every4Turns = 8,
        Every5Turns = 9,
        Every6Turns = 10,
        Every7Turns = 11,
        Every8Turns = 12,
        Every9Turns = 13,
        Always = 14
    }

    public enum EquippmentEffectType
    {
        None = 0,
        MeleeAttack = 1,
        RangedAttack = 2,
        MagicAttack = 3,
        MeleeDefence = 4,
        RangedDefence = 5,
        MagicDefence = 6,
        Heal = 7,
        MaxHealth = 8,
        BuffPower = 9,
        DebuffPower = 10,
        AllDefences = 11,
        AllSkillsPower = 12,
        MaxCooldown = 13
    }

    public enum EquippmentType
    {
        None = 0,
        WeaponMelee = 1,
        WeaponRanged = 2,
        WeaponGun = 3,
        WeaponMagic = 4,
        WeaponClaws = 5,
        WeaponFangs = 6,
        ArmorMetal = 7,
        ArmorLeather = 8,
        ArmorCloth = 9,
        ArmorHarness = 10,
        HeadHelm = 11,
        HeadHat = 12,
        HeadCrown = 13,
        TrinketAmulet = 14,
        TrinketRing = 15,
        TrinketGrimoire = 16,
        TrinketBoots = 17,
        TrinketBracers = 18,
        TrinketShield = 19,
        TrinketQuiver = 20,
        TrinketBelt = 21,
        TrinketRunestone = 22,
        TrinketGreaves = 23,
        TrinketGloves = 24,
        TrinketCollar = 25,
        Random = 26,
        /// <summary>
        /// NONE and NA are aliases of None at 0, while Random at 26 is a separate code.
        /// </summary>
        NONE = None, NA = None,
    }

    /// <summary>
    /// Slots form four rows, each a left and right pair, numbered 1 to 8 with None at 0. The
    /// aliases cover rows 0 to 2 only, so Row3Left and Row3Right have none.
    /// </summary>
    public enum EquippmentSlot
    {
        None = 0,
        Row0Left = 1,
        Row0Right = 2,
        Row1Left = 3,
        Row1Right = 4,
        Row2Left = 5,
        Row2Right = 6,
        Row3Left = 7,
        Row3Right = 8,
        LEFT_0 = Row0Left, RIGHT_0 = Row0Right, LEFT_1 = Row1Left, RIGHT_1 = Row1Right, LEFT_2 = Row2Left, RIGHT_2 = Row2Right,
    }

    public enum MiscItemKeyType
    {
        Bronze = 0,
        Silver = 1,
        Gold = 2,
        Diamond = 3,
        BronzeKey = Bronze, KEY_BRONZE = Bronze, SilverKey = Silver, KEY_SILVER = Silver, GoldKey = Gold, KEY_GOLD = Gold, DiamondKey = Diamond, KEY_CRYSTAL = Diamond,
        /// <summary>
        /// A second alias set reuses the same four values, so Class and Bronze, or Boss and
        /// Diamond, are one value and cannot be told apart once stored.
        /// </summary>
        Class = Bronze, Skill = Silver, Enhancement = Gold, Boss = Diamond,
    }

    public enum MiscItemType
    {
        None = 0,
        Key = 1
    }

}
