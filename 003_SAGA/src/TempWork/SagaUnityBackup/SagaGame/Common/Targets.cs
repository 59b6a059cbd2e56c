using System;

namespace Saga.Common {
    [Flags] // targets allow for flag-based logic, in addition to set selections:
    // ie: (!target.HasFlag(Targets.Front)) can be used to see if current target is in back
    // (target | Targets.Dead) will give current target + any dead units (regardless of their current slot)
    public enum Targets
    {
        None = 0, Front = 1, Back = 2, Selected = 4, Random = 8, Self = 16, Weak = 32, Free = 64, Previous = 128, NotPrevious = 256, Player = 512, Dead = 1024, Tank = 2048, COIN_MODIFIER = 16384,

        /// <summary>
        /// Referring to All before its declaration is legal. AnySelected is 23: Self 16 + Selected
        /// 4 + Back 2 + Front 1.
        /// </summary>
        AnySelected = All | Selected,
        /// <summary>
        /// All includes Self, so AllExceptSelf (3).HasFlag(All) is false.
        /// </summary>
        All = Self | Front | Back,
        AllFront = Self | Front,
        AnySelectedFront = Selected | Front,
        AllBack = Self | Back,
        /// <summary>
        /// AnyBack and RandomBack are both 26 (Self 16 + Random 8 + Back 2) and cannot be told
        /// apart.
        /// </summary>
        AnyBack = Back | Self | Random,
        AnySelectedBack = AllBack | Selected,
        RandomBack = Random | AllBack,
        RandomFront = Random | AllFront,
        RandomBackExceptSelf = Random | Back,
        RandomFrontExceptSelf = Random | Front,
        RandomAll = Random | All,
        RandomExceptSelf = Random | AllExceptSelf,
        RandomExceptPrevious = RandomAll | NotPrevious,
        AllExceptSelf = Front | Back,
        SameAsPrevious = Previous | All,
        AllWeak = All | Weak,
        AllFrontWeak = AllFront | Weak,
        AnySelectedWeak = AnySelected | Weak,
        AnySelectedFrontWeak = AnySelectedFront | Weak,
        RandomFree = RandomExceptSelf | Free,
        FreeSlotInFront = Front | Free,
        FreeSlotInBack = Back | Free,
        RandomFreeOrDead = RandomFree | NotPrevious | Dead,
        FreeOrDeadInFront = Front | Free | Dead,
        FreeOrDeadInBack = Back | Free | Dead,
        RandomFrontWeak = RandomFront | Weak,
        RandomWeak = RandomAll | Weak,
        RandomDead = RandomExceptSelf | Dead,
        AllDead = AllExceptSelf | Dead,
        AnySelectedDead = AllExceptSelf | Selected | Dead,
        /// <summary>
        /// Flangs and BackFlangs use 4096 and 8192, between Tank and COIN_MODIFIER; no composite
        /// above includes them.
        /// </summary>
        Flangs = 4096, BackFlangs = 8192, SELF = Self, Select = Selected,
    }
}
