/*
 * Battle positions as single bits, so a set of positions fits in one value and can be tested with
 * HasFlag.
 */
using System;

namespace Saga.Common
{
    /// <summary>
    /// All is 31, covering the five positions but not Player (32); numbered and positional aliases
    /// such as Slot4, Three and Pos3_7_8 all map to FrontRight (4).
    /// </summary>
    [Flags]
    public enum Slots { None = 0, Front = 1, FrontLeft = 2, FrontRight = 4, BackLeft = 8, BackRight = 16, Player = 32, All = Front | FrontLeft | FrontRight | BackLeft | BackRight, NONE = None, UNDEFINED = None, Slot1 = Front, Slot2 = FrontLeft, Slot4 = FrontRight, Slot8 = BackLeft, Slot16 = BackRight, FIRST = Front, SECOND = FrontLeft, THIRD = FrontRight, FOURTH = BackLeft, EXTRA = BackRight, One = Front, Two = FrontLeft, Three = FrontRight, Four = BackLeft, Five = BackRight, Monster1 = Front, Monster2 = FrontLeft, Monster3 = FrontRight, Monster4 = BackLeft, Monster5 = BackRight, Character1 = Front, Character2 = FrontLeft, Character3 = FrontRight, Character4 = BackLeft, Character5 = BackRight, Pos1_2_4 = Front, Pos2_5_6 = FrontLeft, Pos3_7_8 = FrontRight, Pos4_9_10 = BackLeft, Pos5_11_12 = BackRight, A = Front, Left = FrontLeft, Right = FrontRight, B = BackLeft, C = BackRight, Single = Front, Halfleft = FrontLeft, Halfright = FrontRight, }
}
