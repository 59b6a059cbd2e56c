/*
 * Bit-flag relation values; most names are aliases of Friendly, Hostile or their union.
 */
using System;

namespace Saga.Common {
    /// <summary>
    /// Any is 3, so Neutral and Both match either side, while Global (4) lies outside Any.
    /// </summary>
    [Flags] // flags for easy comparison
    public enum Relation { None = 0, Friendly = 1, Hostile = 2, Global = 4, Any = Friendly | Hostile, UNDEFINED = None, Ally = Friendly, Friend = Friendly, Beneficial = Friendly, Self = Friendly, Player = Friendly, PLAYER = Friendly, Enemy = Hostile, ENEMY = Hostile, Enemies = Hostile, Detrimental = Hostile, Neutral = Any, Both = Any, }

}
