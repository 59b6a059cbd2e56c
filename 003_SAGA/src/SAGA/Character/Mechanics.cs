/*
 * Collects the numeric codes for AI settings, action conditions and triggers, asset bundle targets
 * and languages, unlock conditions, currencies, dungeon progress, environment effects, factions,
 * location traits and quality. ActionParameter, AssetBundleTarget, AssetBundleLanguage, Fractions
 * and LocationAttributes are bit flags. The other enums are plain codes where each value stands
 * alone.
 */
using System;

namespace Saga.Common
{
    public enum AIBehaviour
    {
        None = 0,
        Attack = 1,
        Guard = 2,
        Buff = 3,
        Debuff = 4
    }

    public enum AICondition
    {
        None = 0,
        Boss = 1,
        Back = 2,
        Front = 3
    }

    public enum AIMobility
    {
        None = 0,
        Slow = 1,
        Normal = 2,
        Fast = 3,
    }

    public enum AIPosition
    {
        None = 0,
        Front = 1,
        Side = 2,
        Back = 3
    }

    public enum AITarget
    {
        None = 0,
        Boss = 1,
        HighDMG = 2,
        LowDMG = 3,
        HighHP = 4,
        LowHP = 5
    }

    public enum ActionConditionTarget
    {
        None = 0,
        Friendly = 1,
        Hostile = 2,
        Self = 3,
        Target = 4,
        Allies = Friendly, Enemies = Hostile,
    }

    public enum ActionConditionTrigger
    {
        None = 0,
        OnDeath = 1,
        OnCritical = 2,
        OnAbility = 3,
        OnEffect = 4,
        OnEnemies = 5,
        OnFriendlies = 6,
        OnHealth = 7,
        OnCooldown = 8,
        OnClass = 9,
        OnElitness = 10,
        OnRace = 11,
        OnAttack = 12,
        OnLocation = 13,
        /// <summary>
        /// OnCrit is an alias of OnCritical, value 2.
        /// </summary>
        OnOnEffectWithTarget = 14, OnCrit = OnCritical,
    }

    /// <summary>
    /// Flags combine; for example CantMiss | AlwaysCritical is 0x3.
    /// </summary>
    [Flags]
    public enum ActionParameter
    {
        None = 0x0,
        CantMiss = 0x1,
        AlwaysCritical = 0x2,
        Passive = 0x4,
        ApplyImmediate = 0x8,
        Actual = 0x10
    }

    /// <summary>
    /// There is no zero member, so a value with no platform bit prints as 0. All three platforms
    /// together make 7.
    /// </summary>
    [Flags]
    public enum AssetBundleTarget
    {
        
        Standalone = 1 << 0,
        IOS = 1 << 1,
        Android = 1 << 2
    }

    [Flags]
    public enum AssetBundleLanguage
    {
        None = 0x0,
        EN = 1 << 0,
        FR = 1 << 1, 
        GB = 1 << 2,
        RU = 1 << 3,
        JP = 1 << 4
    }


    public enum ConditionType
    {
        None = 0,
        Level = 1,
        Quest = 2,
        Item = 3,
        Stamina = 4,
        Hour = 5,
        WeekDay = 6,
        Enemy = 7,
        Location = 8,
        Unit = 9,
        Gold = 10,
        Gems = 11,
        Date = 12
    }

    public enum CurrencyType
    {
        Coins = 0,
        Gems = 1,
        /// <summary>
        /// Gold aliases Coins, and Gem and Premium both alias Gems.
        /// </summary>
        Gold = Coins, Gem = Gems, Premium = Gems,
    }

    /// <summary>
    /// Members have no explicit values, so they count from 0 in declaration order, and inserting
    /// one shifts every later number.
    /// </summary>
    public enum DungeonStatus
    {        
        None,
        Started,
        Cleared,
        Failed,
        Cancelled,
        Paused
    }

    public enum EnvironmentAction
    {
        None = 0,
        Set = 1,
        Unset = 2,
        Apply = 3
    }

    /// <summary>
    /// Missed is 0, so an unset trigger reads as Missed rather than as a none value.
    /// </summary>
    public enum EnvironmentTrigger
    {
        Missed = 0,
        Critical = 1,
        Evaded = 2,
        Blocked = 3,
        Proc = 4,
        Any = 5,
        Touch = 6
    }

    /// <summary>
    /// All is Unit | Monster, so HasFlag(Unit) and HasFlag(Monster) both succeed on All.
    /// HasFlag(None) is true for any value.
    /// </summary>
    [Flags]
    public enum Fractions
    {
        None = 0x0,
        Unit = 0x1,
        Monster = 0x2,
        All = 0x3,
        UNDEFINED = None, Player = Unit, User = Unit, Character = Unit, DEFAULT = Unit, Enemy = Monster, Monsters = Monster, HOSTILE = Monster, Both = All,
    }

    [Flags]
    public enum LocationAttributes
    {
        None = 0x0,
        Forest = 0x1,
        Village = 0x2,
        Swamp = 0x4,
        Sand = 0x8,
        Sewer = 0x10,
        War = 0x20,
        Night = 0x40,
        Day = 0x80,
        Cold = 0x100,
        Fire = 0x200,
        Water = 0x800,
        Mist = 0x1000,
        Wind = 0x2000
    }

    public enum Quality
    {
        Weak = 0,
        Normal = 1,
        Strong = 2,
        Random = 3
    }

}
