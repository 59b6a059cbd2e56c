/*
 * Shows the map ship. At tutorial step State_06_00 it plays the default arrival animation with
 * input off; otherwise it places the ship at a fixed spot and plays the floating loop.
 * ship_at_shore switches to floating, turns input back on and advances the tutorial one second
 * later.
 */
using UnityEngine;
using System.Collections;
using AE;

public class MapShipHandler : MonoBehaviour
{ 
	public Animation root_anim;
	public ParticleSystem ps_trail;

	void ship_at_shore() {
		root_anim.Play("ship_floating");
		StartCoroutine(coShipAtShore());
		R.InputEnabled = true;
	}

	IEnumerator coShipAtShore() {
		yield return new WaitForSeconds(1);
		TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
	}

	public void ShowShip() {
		if (TutorialManager.Instance.CurrentStep == TutorialStep.State_06_00) {
			R.InputEnabled = false;
			root_anim.Play();
		} else {
			root_anim.transform.localPosition = new Vector3(-2.75f, -15.4f, 0);
			root_anim.Play("ship_floating");
		}
		ps_trail.Play();
	}
}
