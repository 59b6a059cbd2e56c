/*
 * Reward categories as single-bit flags, so a set of categories fits in one int and can be tested
 * with HasFlag.
 */
using System;

namespace Saga.Common
{
    [Flags]
    public enum RewardItemType
    {
        None = 0,
        Currency = 1,
        Token = 2,
        Consumable = 4,
        Region = 8,
        Experience = 16,
        Equipment = 32,
        Recipe = 64,
        Material = 128,
        QuestItem = 256,
        Collection = 512,
        CollectionItem = 1024,
        Misc = 2048,
        /// <summary>
        /// All is 2047, covering the bits 1 to 1024 only; Misc (2048) and POTION through
        /// MegaEquipment (4096 and up) lie outside it, so an All mask never matches them.
        /// </summary>
        All = Currency | Token | Consumable | Region | Experience | Equipment | Recipe | Material | QuestItem | Collection | CollectionItem,
        POTION = 4096, Points = 8192, Perk = 16384, Permissions = 32768, UniqueEquipment = 65536, MegaEquipment = 131072,
        CURRENCY = Currency, currency = Currency, COINS = Currency, CURRENCY_SOFT = Currency, Gold = Currency, Gem = Currency, CurrencyPremium = Currency, EventToken = Token,
        /// <summary>
        /// ConsumableV2 aliases POTION (4096), not Consumable (4), so it also falls outside All.
        /// </summary>
        CONSUMABLES = Consumable, Consumeable = Consumable, Item = Consumable, ITEM = Consumable, ConsumableV2 = POTION, Exp = Experience, BLUEPRINT = Recipe, ESSENCE = Material, UpgradeMaterial = Material,
        EQUIPMENT = Equipment, EQUIPPMENT = Equipment, Equippment = Equipment, equipment = Equipment, RPG_ITEM = Equipment, Weapon = Equipment, Artifact = Equipment,
    }
}
