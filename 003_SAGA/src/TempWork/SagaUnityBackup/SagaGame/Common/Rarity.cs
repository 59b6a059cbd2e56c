using System;

namespace Saga.Common
{
    public enum Rarity { Common, Magic, Rare, Epic, Legendary, Random }
}
