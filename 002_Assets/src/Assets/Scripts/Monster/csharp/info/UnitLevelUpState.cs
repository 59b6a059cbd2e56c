// Whether a unit can be trained to the next level.
public enum UnitLevelUpState
{
	Upgradeable,
	NoMoney,
	UnitEqualPlayerLevel,
	LevelMaxed
}
