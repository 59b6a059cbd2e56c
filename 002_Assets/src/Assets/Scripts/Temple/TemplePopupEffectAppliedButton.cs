/*
 * Button for the temple effect popup. On click with the dismiss action, it hides the popup through
 * TemplePopupEffectApplied.self. Live buttons are kept in a static list from Awake until
 * OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemplePopupEffectAppliedButton : AE.Button
{
	public enum Action
	{
		DismissTempleEffApplied,
	}

	public TemplePopupEffectAppliedButton.Action action;

	public GameObject glow;

	static List<TemplePopupEffectAppliedButton> bts = new List<TemplePopupEffectAppliedButton>();

	/// <summary>
	/// Returns the first registered button with the given action, or null if none matches.
	/// </summary>
	public static TemplePopupEffectAppliedButton GetByAction(TemplePopupEffectAppliedButton.Action action) {
		foreach (TemplePopupEffectAppliedButton item in bts) {
			if (item.action == action) {
				return item;
			}
		}
		return null;
	}

	protected override void Awake()
	{
		base.Awake();
		bts.Add(this);
		if (glow != null) glow.SetActive(false);
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		bts.Remove(this);
	}
	protected override void OnClick()
	{
		base.OnClick();
		if (action == TemplePopupEffectAppliedButton.Action.DismissTempleEffApplied) {
			TemplePopupEffectApplied.self.Hide();
		}
	}
}
