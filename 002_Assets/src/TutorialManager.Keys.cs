// The tutorial steps at which parts of the game open up.
public partial class TutorialManager
{
	public static class TutorialKey
	{
		// the map tutorial (cutscene 2): from here on the player state includes the map
		public const TutorialStep CONTROLLER_MAP = TutorialStep.State_05_00;
		// the new squad is given: from here on the top menu notifies ranking and the goblin chest
		public const TutorialStep BEGIN_MERCENARY_SELECT = TutorialStep.State_06_04;
	}
}
