/*
 * Lazily created holder of tutorial progress, which lives in UserPrefs under key_tutorial_step
 * rather than in a field, so every read and write goes to storage. Creating the instance runs
 * CheckForAutoSkip, which moves a step saved in the middle of a section back to that section's
 * starting step. MoveNextStep advances in enum order and SkipToStep jumps directly. Both send a
 * tutorial analytics event with the resulting step.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class TutorialManager {

	static TutorialManager instance;
	TutorialManager() {
		CheckForAutoSkip();
	}
	public static TutorialManager Instance {
		get {
			if( instance == null ) {
				instance = new TutorialManager();
			}
			return instance;
		}
	}
	public static void Destroy() {
		instance = null;
	}

	public TutorialStep CurrentStep {
		get  {
			// A stored number that is not a defined TutorialStep is returned as is.
			return (TutorialStep)UserPrefs.GetIntByKey(UserPrefsKey.key_tutorial_step);
		}
		private set  {
			UserPrefs.SetIntWithKey(UserPrefsKey.key_tutorial_step,(int)value);
			GameConsole.Log(value.ToString());
		}
	}

	public bool TutorialComplete { get { return CurrentStep == TutorialStep.State_Finished; } }

	TutorialStep findNextStep(TutorialStep oldstep) {
		// Enum.GetNames lists names sorted by value, so the next step is the next-higher defined
		// value, not the next in source order.
		List<string> allSteps = new List<string>(System.Enum.GetNames(typeof(TutorialStep)));
		int oldindex = allSteps.IndexOf(oldstep.ToString());
		// A step with no name falls back to the first one, and the last step stays last, so
		// advancing never leaves the enum's range.
		if( oldindex == -1 ) {
			oldindex = 0; // return first
		} else if( oldindex >= allSteps.Count - 1) { // end of step  , set final step
			oldindex = allSteps.Count - 1;
		} else { // return next step
			oldindex++;
		}
		string judge = allSteps[oldindex];
		TutorialStep nextstep = TutorialStep.State_First;
		try {
			// State_First is the result if parsing throws.
			nextstep = (TutorialStep)System.Enum.Parse(typeof(TutorialStep),judge);
		} catch( System.Exception err) {
			GameConsole.LogError("Error parsing next tutorial step!");
		}
		return nextstep;
	}

	public TutorialStep MoveNextStep() {
		// Once finished the step is not changed, but the analytics event is still sent.
		if( !TutorialComplete ) {
			CurrentStep = findNextStep(CurrentStep);
		}
		
		GoogleAnaliticsComponent.Instance.LogEvent("tutorial",CurrentStep.ToString(),string.Empty,0);

		return CurrentStep;
	}
	public TutorialStep SkipToStep(TutorialStep skipTo) {
		CurrentStep = skipTo;
		
		GoogleAnaliticsComponent.Instance.LogEvent("tutorial",CurrentStep.ToString(),string.Empty,0);

		return CurrentStep;
	}

	/// <summary>
	/// Each rewind writes UserPrefs and sends an analytics event through SkipToStep, and steps not
	/// listed are left as they are; a saved State_04_002, for example, restarts at State_02_00.
	/// </summary>
	public void CheckForAutoSkip() {
		if( CurrentStep == TutorialStep.State_01_00 ||
			CurrentStep == TutorialStep.State_01_001 ||
			CurrentStep == TutorialStep.State_01_002 ||
			CurrentStep == TutorialStep.State_01_003 ||
			CurrentStep == TutorialStep.State_01_004 ||
			CurrentStep == TutorialStep.State_01_005 ||
			CurrentStep == TutorialStep.State_01_006
		) {
			SkipToStep(TutorialStep.State_00_00);
		}  
		else if( CurrentStep == TutorialStep.State_03_00 ||
			CurrentStep == TutorialStep.State_04_00 ||
			CurrentStep == TutorialStep.State_04_001 ||
			CurrentStep == TutorialStep.State_04_002 ||
			CurrentStep == TutorialStep.State_04_003 ||
			CurrentStep == TutorialStep.State_04_004_a ||
			CurrentStep == TutorialStep.State_04_004_b ||
			CurrentStep == TutorialStep.State_04_005_a ||
			CurrentStep == TutorialStep.State_04_005_b ||
			CurrentStep == TutorialStep.State_04_006 ||
			CurrentStep == TutorialStep.State_04_006_b
		) {
			SkipToStep(TutorialStep.State_02_00);
		}
		else if( CurrentStep == TutorialStep.State_02_01 ||
				 CurrentStep == TutorialStep.State_02_02
		) {
			SkipToStep(TutorialStep.State_02_00);
		}
		else if( CurrentStep == TutorialStep.State_06_01 ||
				 CurrentStep == TutorialStep.State_06_02 ||
				 CurrentStep == TutorialStep.State_06_03
		) {
			SkipToStep(TutorialStep.State_06_00);
		}
		else if( 
			CurrentStep == TutorialStep.State_06_06 ||
			CurrentStep == TutorialStep.State_06_07
		) {
			SkipToStep(TutorialStep.State_06_05);
		}
	}
} 
