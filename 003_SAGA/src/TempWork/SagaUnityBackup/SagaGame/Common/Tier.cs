using System;

namespace Saga.Common
{
    // Mercenary tiers in hiring order (the player may hire up to his highest tier); NEVER is a tier no player reaches.
    public enum Tier { None = 0, MERCENARY_1 = 1, MERCENARY_2 = 2, MERCENARY_3 = 3, MERCENARY_4 = 4, MERCENARY_5 = 5, MERCENARY_6 = 6, MERCENARY_7 = 7, MERCENARY_8 = 8, MERCENARY_NEVER = 9,
        Tier1 = MERCENARY_1, Tier2 = MERCENARY_2, Tier3 = MERCENARY_3, Tier4 = MERCENARY_4, }
}
