using System;

namespace Saga.Common
{
    // How often an action fires: once in (int)Rate turns (Action.getRateInTurns); UNDEFINED = no rate, STAYS = stays on without a turn count.
    public enum Rates { UNDEFINED = 0, One = 1, STAYS = -1, }
}
