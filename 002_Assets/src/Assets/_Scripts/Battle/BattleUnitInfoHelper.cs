/*
 * A singleton overlay that shows details of the last selected battle unit. While it is shown, the
 * UI event system and 2D input are disabled, and Hide turns them back on. It starts inactive once
 * Awake has widened its dark backdrop.
 */
using UnityEngine;
using Saga.Common;

public class BattleUnitInfoHelper : MonoBehaviour {

	public static BattleUnitInfoHelper self;

	public tk2dSlicedSprite bg_dark;

	void Awake() {
		self = this;
		// Keeps the backdrop height and sets its width to height times the screen aspect; e.g. a
		// 768x1024 screen gives a width of 0.75 times the height.
		bg_dark.dimensions = new Vector2((float) (Screen.width)/(float) (Screen.height) * bg_dark.dimensions.y, bg_dark.dimensions.y); //Example: 768x1024
		gameObject.SetActive(false);
	}

	void OnDestroy() {
		self = null;
	}

	public void ShowInfo() {
		EventSystemHelper.Instance.eventSystem.enabled = false;
		Input2D.Instance.enabled = false;
		gameObject.SetActive(true);
		AE.Utils.FadeRecursive(transform, true, 0.5f, 0, true);
		AEUnitInfo.self.transform.position = transform.position;
		AEUnitInfo.self.gameObject.SetActive(true);

		// Monsters are shown within the full battle slot list at the index whose unit ID matches;
		// user units get a list holding only that unit.
		if (BattlePanelUnitInfo.LastSelectedUnit.Fraction == Fractions.Monster) {
			AEUnitInfo.self.SetUnitsInfo(BattleHandlerGenerator.self.BattleCalc.Slots, BattleHandlerGenerator.self.BattleCalc.Slots.FindIndex((BattleSlotBase bsb) => { return bsb.Entity.UnitID.Equals(BattlePanelUnitInfo.LastSelectedUnit.Entity.UnitID); }));
		} else if (BattlePanelUnitInfo.LastSelectedUnit.Fraction == Fractions.User) {
			var slots = new BattleSlots();
			slots.Add(BattlePanelUnitInfo.LastSelectedUnit);
			AEUnitInfo.self.SetUnitsInfo(slots);
		}
	}

	public void Hide() {
		EventSystemHelper.Instance.eventSystem.enabled = true;
		Input2D.Instance.enabled = true;
		AE.Utils.FadeRecursive(transform, false, 0.25f, 0, true);
		AEUnitInfo.self.gameObject.SetActive(false);
	}
}
