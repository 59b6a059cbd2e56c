/*
 * Runs when the map scene is enabled. It waits for player data, then picks a cutscene from the
 * tutorial step or from the last won quest encounter. With no cutscene, it either reports a stored
 * quest to the server before entering the map or enters the map directly. With a cutscene, it
 * exits the map and shows it a moment later. When the cutscene finishes, the tutorial step decides
 * what follows: a tutorial battle, another cutscene, or a delayed return to the map behind the
 * loading screen.
 */
using UnityEngine;
using System.Collections;

public class MapIScene : MonoBehaviour
{
	/// <summary>
	/// Static handle to the live instance, set in Awake and cleared in OnDestroy.
	/// </summary>
	public static MapIScene self = null;
	public Material rgba_split;

	private CutSceneHandler.Mode cutMode = CutSceneHandler.Mode.None;
	/// <summary>
	/// Read here only to log load time as AE.Utils.Miliseconds minus this value, so the log is
	/// meaningful only if it is set when loading begins.
	/// </summary>
	public static long timeSinceStartLoadingMap;

	void Awake () {
		self = this;
	}

	void OnDestroy () {
		self = null;
	}

	void OnEnable () {
        Debug.LogFormat("MapIScene.OnEnable Map Level LoadTime : {0} ms.",
                            (AE.Utils.Miliseconds - timeSinceStartLoadingMap));
		StartCoroutine( coOnEnable() );
	}

	IEnumerator coOnEnable () {

		// Init is called only when needed, and the loop then polls every 0.1 s, so initialization
		// may finish over later frames.
		if (!AE.PlayerData.Initialized)
			AE.PlayerData.Init ();
		while(!AE.PlayerData.Initialized) {
			yield return new WaitForSeconds(0.1f);
		}

		if (TutorialManager.Instance.CurrentStep == TutorialStep.State_00_Z)
			TutorialManager.Instance.MoveNextStep ();

		cutMode = CheckCutScene ();
		if ( cutMode == CutSceneHandler.Mode.None ) {
			AE.Utils.print("Tutorial OK : " + ((int)TutorialManager.Instance.CurrentStep > 600));
			AE.Utils.print("has key_last_started_encounter_id : " + UserPrefs.HasKey( UserPrefsKey.key_last_started_encounter_id ));
			// Compares the step's integer value against 600. The report is sent only when that
			// check passes and both the quest and encounter keys are stored.
			if ( (int)TutorialManager.Instance.CurrentStep > 600 &&
				UserPrefs.HasKey (UserPrefsKey.key_started_quest_id) && UserPrefs.HasKey (UserPrefsKey.key_last_started_encounter_id)) {
				AE.UnifiedRequest ur = AE.UnifiedRequest.Instance;
				ur.AppendRequest (AE.RequestMode.QuestOnTerminatedBattle);
				ur.AppendInputField (AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString ());
				ur.AppendInputField (AE.InputParam.QuestID, UserPrefs.GetStringByKey (UserPrefsKey.key_started_quest_id));
				// Clears the ShowLoadingScreen flag so this request runs without the loading
				// screen.
				AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.ShowLoadingScreen;
				// The keys are removed and the map is entered only inside the reply callback, so
				// the map waits for the server.
				AE.UnifiedRequest.Instance.Send (data => {

					UserPrefs.RemoveKey (UserPrefsKey.key_started_quest_id);
					UserPrefs.RemoveKey (UserPrefsKey.key_last_started_encounter_id);

					Chamber.EnterMap ();
				});

			} else {
				Chamber.EnterMap();
			}
		}
		else {
			Chamber.ExitMap();
			// Invoked by method name after 0.01 s, so renaming ShowCutscene silently breaks this
			// call.
			Invoke ("ShowCutscene", 0.01f);
		}
	}

	/// <summary>
	/// The first matching tutorial step wins. The quest checks run only when no step matches.
	/// Whenever both IDs were set they are cleared, even if no cutscene matched, so each battle
	/// result is checked once.
	/// </summary>
	CutSceneHandler.Mode CheckCutScene () {
		CutSceneHandler.Mode mode = CutSceneHandler.Mode.None;
		if ( TutorialManager.Instance.CurrentStep == TutorialStep.State_00_00 ) {
			mode = CutSceneHandler.Mode.CutScene1;
		}
		else
			if ( TutorialManager.Instance.CurrentStep == TutorialStep.State_05_00 ) {
				mode = CutSceneHandler.Mode.CutScene2;
			}
			else
				if ( TutorialManager.Instance.CurrentStep == TutorialStep.State_05_01 ) {
					mode = CutSceneHandler.Mode.CutScene3;
				}

				else
					if ( QuestEncounterUI.lastQuestID != null && QuestEncounterUI.lastEncounterID != null ) {
			// Lich cutscene
						if ( QuestEncounterUI.lastQuestID.Equals ("reg_07_qst_main") && QuestEncounterUI.lastEncounterID.Equals ("mnst_shd_lich") && QuestEncounterUI.lastEncounterWon ) {
							mode = CutSceneHandler.Mode.CutScene4;
						}
			// graoron cutscene
						if ( QuestEncounterUI.lastQuestID.Equals ("reg_14_qst_main") && QuestEncounterUI.lastEncounterID.Equals ("mnst_graoron") && QuestEncounterUI.lastEncounterWon ) {
							mode = CutSceneHandler.Mode.CutScene5;
						}
						QuestEncounterUI.lastQuestID = null;
						QuestEncounterUI.lastEncounterID = null;
					}
		return mode;
	}

	void ShowCutscene () {
		LoadingScreen.Instance.Hide (LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
		CutSceneHandler.Instance.Show (cutMode);
		
		// OnCutSceneFinished removes itself first, so calling ShowCutscene again from it does not
		// stack handlers.
		CutSceneHandler.Instance.delOnFinished += OnCutSceneFinished;
	}

	void OnCutSceneFinished () {
		CutSceneHandler.Instance.delOnFinished -= OnCutSceneFinished;
		switch (TutorialManager.Instance.CurrentStep) {
			
		// The step advances, the tutorial quest request is sent without a callback, and the battle
		// is entered immediately without waiting for a reply.
		case TutorialStep.State_00_00:
			
			TutorialManager.Instance.MoveNextStep ();
			
			AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.ShowLoadingScreen;
			AE.UnifiedRequest.Instance.AppendInputField (AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
			AE.UnifiedRequest.Instance.AppendInputField (AE.InputParam.QuestID, "t01_tutor_00");
			AE.UnifiedRequest.Instance.AppendInputField (AE.InputParam.EncounterID, "tutor_encounter_01");
			AE.UnifiedRequest.Instance.AppendRequest (AE.RequestMode.EnterQuest, AE.RequestMode.Explore);
			AE.UnifiedRequest.Instance.Send (null);
			
			SceneBattle.self.Enter();
			
			break;
		case TutorialStep.State_05_00:
			
			TutorialManager.Instance.MoveNextStep ();
			// Re-evaluated after MoveNextStep, so the follow-up cutscene is chosen from the new
			// step.
			cutMode = CheckCutScene ();
			ShowCutscene ();
			break;
		case TutorialStep.State_05_01:
			TutorialManager.Instance.MoveNextStep ();
			AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.ShowLoadingScreen;
			LoadingScreen.Instance.Show (LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
			// Invoked by name; the loading screen fades in first and gets 1.5 s, against 0.5 s in
			// the default case.
			Invoke( "EnterMapDelayed", 1.5f );
			break;
		default:
			LoadingScreen.Instance.Show (LoadingScreen.Mode.FullScreen, LoadingScreen.TransitionMode.Fade);
			Invoke( "EnterMapDelayed", 0.5f );
			break;
		}
	}

	/// <summary>
	/// Destroys the cutscene handler before the map is entered.
	/// </summary>
	void EnterMapDelayed () {
		CutSceneHandler.Destroy ();
		Chamber.EnterMap ();
	}
}
