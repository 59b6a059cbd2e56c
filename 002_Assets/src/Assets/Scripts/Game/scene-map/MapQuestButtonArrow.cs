/*
 * A clicked arrow scrolls the map camera to its linked quest button, but only in the "Map" chamber
 * and when no scroll is already animating.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AE;

public class MapQuestButtonArrow : AE.Button
{
	public MapQuestButton questButton;

	protected override void OnClick() {
		base.OnClick();
		
		if (Chamber.CurrentChamberID.Equals("Map") && !SceneMap.self.scrollCam.isScrollAnimating)
			SceneMap.self.scrollCam.MovePosition(questButton.CenterPosition, null, 0.5f);
	}
}
