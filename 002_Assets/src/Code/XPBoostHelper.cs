/*
 * Shows a boost badge, picking one of four sprites by percentage thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

public class XPBoostHelper : MonoBehaviour {
	public Image imageXpBoostValue;
	public Sprite sprite025;
	public Sprite sprite050;
	public Sprite sprite075;
	public Sprite sprite100;

	public void show(int value){
		// Each threshold covers values up to the next one: 60 uses sprite050 and 150 uses
		// sprite100. Below 25, an error is logged and the badge is hidden.
		if(value >= 100) {
			imageXpBoostValue.sprite = sprite100;
			gameObject.SetActive(true);
		} else if (value >= 75) {
			imageXpBoostValue.sprite = sprite075;
			gameObject.SetActive(true);
		} else if (value >= 50) {
			imageXpBoostValue.sprite = sprite050;
			gameObject.SetActive(true);
		} else if (value >= 25) {
			imageXpBoostValue.sprite = sprite025;
			gameObject.SetActive(true);
		} else {
			Debug.LogErrorFormat("Invalid xp boost value: {0}", value);
			gameObject.SetActive(false);
		}
	}

	public void hide(){
		gameObject.SetActive(false);
	}
}
