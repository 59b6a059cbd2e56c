/*
 * Rarity levels numbered Common 0 through HighTech 7; every later name aliases one of them.
 */
using System;

namespace Saga.Common
{
    public enum Rarity { Common, Magic, Rare, Epic, Legendary, Random, None = 6, HighTech = 7, NONE = None, NA = None, Default = None, COMMON = Common, Uncommon = Magic, UNCOMMON = Magic, RARE = Rare, PINK = Rare, SUPERRARE = Epic, Boss = Legendary, }
}
