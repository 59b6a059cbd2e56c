/*
 * Runs a step-by-step crafting tutorial on the blacksmith screen. Perform picks a starting step
 * from the first schematic row, and _Perform then points the tutorial hand at one button and
 * subscribes handlers to that step's popup and button events. Each handler removes the
 * subscriptions its step added, hides the hand, and moves forward on confirm or back one step on
 * cancel, so learn and craft can be retried. The last step stores the passed flag and removes the
 * component.
 */
using System;
using UnityEngine;
using AE;

public class BlacksmithTutorialCraft : MonoBehaviour
{
	private BlacksmithCollectionUI bcui;
	private Button bt;

	private enum State
	{
		None = 0,
		State_01 = 1,
		State_02,
		State_03,
		State_04,
		State_05
	}

	/// <summary>
	/// Starts at State_01, so when the first schematic is not yet learned, Perform keeps the learn
	/// step.
	/// </summary>
	private State state = State.State_01;

	private void Awake ()
	{
		// The listener only logs the name of any pressed UI item, and OnDestroy removes it again.
		tk2dUIManager.Instance.OnAnyPress += OnClickAny;
	}

	private void OnDestroy ()
	{
		TutorialHandControl.Instance.Hide ();
		tk2dUIManager.Instance.OnAnyPress -= OnClickAny;
	}

	public void Perform ()
	{
		// refresh_ui in SceneBlacksmith sorts learned schematics ahead of unlearned ones, so a
		// learned schematic at row 0 lets the learn steps be skipped.
		bcui = BlacksmithCollectionUI.FindByIndex (0);

		if (bcui.item == null) { // no schematics
			state = State.None;
		} else {
			if (bcui.item.isLearned) {
				// A learned schematic jumps to the craft step only when crafting is possible and
				// gems suffice; otherwise the tutorial ends at once.
				state = bcui.CanCraft && bcui.HasGems ? State.State_03 : State.None;
			} else {
				
			}
		}

		_Perform ();
	}

	private void _Perform ()
	{
		Utils.print (" CraftTutorialBhaviour : " + state);
		switch (state) {
		case State.State_01:
			bcui = BlacksmithCollectionUI.FindByIndex (0);
			// The offset moves the hand one unit right of the button and one unit back on z.
			TutorialHandControl.Instance.PointAt (bcui.bt_learn.transform.position + new Vector3 (1, 0, -1), 0.25f);
			BlacksmithPopupAddSchematic.self.pop.OnDidShow += state_01_learn;
			break;
		case State.State_02:
			// Closing the learn popup counts as a refusal, the same as the cancel button.
			BlacksmithPopupAddSchematic.self.pop.OnDidHide += state_02_no;
			BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelLearn).del_OnClick += state_02_no;

			bt = BlacksmithButton.FindByAction (BlacksmithButton.Action.DoLearn);
			bt.del_OnClick += state_02_yes;
			TutorialHandControl.Instance.PointAt (bt.transform.position + new Vector3 (1, 0, -1), 0.25f);
			break;
		case State.State_03:
			bcui = BlacksmithCollectionUI.FindByIndex (0);
			BlacksmithPopupCraft.self.pop.OnDidShow += state_03_craft;
			TutorialHandControl.Instance.PointAt (bcui.bt_craft.transform.position + new Vector3 (1, 0, -1), 0.25f);
			break;
		case State.State_04:
			BlacksmithPopupCraft.self.pop.OnDidHide += state_04_no;
			BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelCraft).del_OnClick += state_04_no;

			bt = BlacksmithButton.FindByAction (BlacksmithButton.Action.Craft);
			bt.del_OnClick += state_04_yes;
			TutorialHandControl.Instance.PointAt (bt.transform.position + new Vector3 (1, 0, -1), 0.25f);
			break;
		case State.State_05:
			UserPrefs.SetBoolWithKey (UserPrefsKey.key_bs_tut_passed, true);
			// Destroy(this) removes only this component, not its GameObject, and OnDestroy then
			// cleans up.
			Destroy (this);
			break;
		case State.None:
			Destroy (this);
			break;
		}
	}
		
	//------------------------------------------------
	private void state_01_learn ()
	{

		// Unsubscribing first keeps a later opening of the popup from advancing the tutorial
		// again.
		BlacksmithPopupAddSchematic.self.pop.OnDidShow -= state_01_learn;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		state = State.State_02;
		_Perform ();
	}

	//------------------------------------------------
	private void state_02_yes ()
	{
		// All three step-2 handlers are removed whichever answer fired, so re-entering State_02
		// subscribes each of them only once.
		BlacksmithPopupAddSchematic.self.pop.OnDidHide -= state_02_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelLearn).del_OnClick -= state_02_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.DoLearn).del_OnClick -= state_02_yes;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		state = State.State_03;
		_Perform ();
	}
		
	private void state_02_no ()
	{
		BlacksmithPopupAddSchematic.self.pop.OnDidHide -= state_02_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelLearn).del_OnClick -= state_02_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.DoLearn).del_OnClick -= state_02_yes;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		// A refusal sends the hand back to the learn button of row 0.
		state = State.State_01;
		_Perform ();
	}

	//------------------------------------------------

	private void state_03_craft ()
	{
		BlacksmithPopupCraft.self.pop.OnDidShow -= state_03_craft;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		state = State.State_04;
		_Perform ();
	}

	//------------------------------------------------
	private void state_04_yes ()
	{
		BlacksmithPopupCraft.self.pop.OnDidHide -= state_04_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelCraft).del_OnClick -= state_04_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.Craft).del_OnClick -= state_04_yes;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		state = State.State_05;
		_Perform ();
	}

	private void state_04_no ()
	{
		BlacksmithPopupCraft.self.pop.OnDidHide -= state_04_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.CancelCraft).del_OnClick -= state_04_no;
		BlacksmithButton.FindByAction (BlacksmithButton.Action.Craft).del_OnClick -= state_04_yes;

		// лочение руки
		TutorialHandControl.Instance.Hide ();

		// A refusal sends the hand back to the craft button of row 0.
		state = State.State_03;
		_Perform ();
	}

	//------------------------------------------------
	private void OnClickAny ()
	{

		if (tk2dUIManager.Instance.PressedUIItem != null)
			Utils.print ("OnClickAny => tk2dUIManager.Instance.PressedUIItem.name : " + tk2dUIManager.Instance.PressedUIItem.name);

	}
}
