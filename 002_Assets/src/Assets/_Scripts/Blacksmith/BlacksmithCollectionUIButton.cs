/*
 * A button inside a collection slot that, on click, passes its Learn, Craft or Scrap action to its
 * slot UI.
 */
using UnityEngine;

public class BlacksmithCollectionUIButton : AE.Button
{
	public enum Action { 
		Learn,
		Craft,
		Scrap
	}
	public Action action;

	public BlacksmithCollectionUI itemUI;

	public tk2dBaseSprite glow;

	protected override void Awake() {
		base.Awake();
	}

	protected override void OnClick() {
		base.OnClick();
		itemUI.ButtonClick(action);
	}
}
