// Where a battle effect comes from.
public enum ActionType
{
    Skill,
    Perk,
    Equippment,
    Global,
    Persistent,
    Damage,
    Ongoing
}
