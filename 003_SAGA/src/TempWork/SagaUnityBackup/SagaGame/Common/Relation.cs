using System;

namespace Saga.Common {
    [Flags] // flags for easy comparison
    public enum Relation { None = 0, Friendly = 1, Hostile = 2, Global = 4, Any = Friendly | Hostile, }

}
