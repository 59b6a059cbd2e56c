using Saga.Common;

/// <summary>
/// The squad slot a unit stands in: NONE (SlotOptions.None) for a unit of the roster that is not in the squad.
/// </summary>
public partial class UnitInfo
{
	public static class SquadSlot
	{
		public const Slots NONE = Slots.None;
	}

	public static class SlotOptions
	{
		public const Slots None = Slots.None;
	}
}
