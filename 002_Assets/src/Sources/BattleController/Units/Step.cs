// Tutorial steps the battle checks against TutorialManager.CurrentStep.
public static class Step
{
    // the sixth tutorial mission: after it, tapping a unit's skill shows the skill page
    public const TutorialStep MissionTutorial6 = TutorialStep.State_06_00;
}
