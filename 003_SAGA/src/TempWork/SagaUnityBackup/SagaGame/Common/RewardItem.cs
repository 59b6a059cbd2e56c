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
        All = Currency | Token | Consumable | Region | Experience | Equipment | Recipe | Material | QuestItem | Collection | CollectionItem,
    }
}
