using System;

namespace Saga.Common
{
    [Flags]
    public enum Slots { None = 0, Front = 1, FrontLeft = 2, FrontRight = 4, BackLeft = 8, BackRight = 16, Player = 32, All = Front | FrontLeft | FrontRight | BackLeft | BackRight, }
}
