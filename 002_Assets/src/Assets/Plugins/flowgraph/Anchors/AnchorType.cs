using System;

// The kind of value an anchor carries. Nodes sort their anchors by it (sync anchors first) and IfElse compares by it.
[Serializable]
public enum AnchorType
{
    Default,
    Event,
    Function,
    Bool,
    Integer,
    Float,
    String,
    Array,
    Other,

    // the names the saga nodes use for the same kinds
    None = Default,
    Int = Integer,
    Types = Other,
    Value = Other
}
