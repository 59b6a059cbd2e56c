using Saga.Common;

// The action parameters the battle looks at: a skill that cannot miss, a hit that is always critical.
public static class ActionTypeFlags
{
    public const ActionParameter Must = ActionParameter.CantMiss;
    public const ActionParameter Crit = ActionParameter.AlwaysCritical;
}
