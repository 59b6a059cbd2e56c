/*
 * Tutorial popup button kept in a static list of live buttons, so FindByAction can return the
 * first one with a given action, or null. A PopupNext click hides the popup once the tutorial is
 * complete. Otherwise it advances the step and hands the step to TutorialBehaviour to perform.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialPopupButton : AE.Button {

	public enum Action {
		PopupNext,
		PopupSkip,
	}

	public Action action;
	static List<TutorialPopupButton> bts = new List<TutorialPopupButton>();
	public static TutorialPopupButton FindByAction(Action action) {
		foreach( TutorialPopupButton b in bts ) {
			if( b.action == action ) {
				return b;
			}
		}
		return null;
	}

	protected override void Awake() {
		base.Awake();
		bts.Add(this);
		BoxCollider2D b2 = GetComponent<BoxCollider2D>();
		// Offsetting by the negative local y puts the collider's center level with the parent's
		// origin when unscaled, and the box gets a fixed 34 by 40.96 size.
		b2.offset = new Vector2(0,-trans.localPosition.y);
		b2.size = new Vector2(34,40.96f);
	}
	protected override void OnDestroy() {
		base.OnDestroy();
		bts.Remove(this);
	}

	protected override void OnClick () {
		base.OnClick();
		switch( action ) {
			case Action.PopupSkip:
			break;
			case Action.PopupNext:
				if( TutorialManager.Instance.TutorialComplete ) {
					TutorialPopup.self.Hide();
				} else {
					TutorialBehaviour.self.PerformTutorialStep(TutorialManager.Instance.MoveNextStep());
				}
				break;
		}
	}
}
