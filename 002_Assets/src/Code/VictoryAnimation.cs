/*
 * Fades a localized victory text in and out and closes itself through a callback. show stores the
 * callback and activates the object. showText and hideText start a fade over timeAnimate scaled
 * seconds. hide, wired in Start to the child button, closes at once or after delayedClose seconds.
 */
using UnityEngine;

public class VictoryAnimation : MonoBehaviour {
	public TextMesh text;
	public float timeAnimate = 1;
	
	public string textId = "id_battle_popup_victory";

	bool isShowing;
	bool isHiding;
	float timeElapsed;
	public float delayedClose;
	bool isDelaying;

	BattleCallback callback;

	// Use this for initialization
	void Start () {
		text.text = LocalLang.findTextWithStringId(textId);
		text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
		GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.AddListener(hide);
	}
	
	// Update is called once per frame
	void Update () {	
		// Only one phase runs per frame, checked in the order showing, hiding, delaying, and all
		// of them share timeElapsed.
		if(isShowing){
			timeElapsed += Time.deltaTime;
			float p = Mathf.Clamp01(timeElapsed / timeAnimate);
			text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Lerp(0, 1, p));

			if(p == 1){
				isShowing = false;
			}
		} else if(isHiding){
			timeElapsed += Time.deltaTime;
			float p = Mathf.Clamp01(timeElapsed / timeAnimate);
			text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Lerp(1, 0, p));

			if(p == 1){
				isHiding = false;
			}
		} else if(isDelaying){
			timeElapsed += Time.deltaTime;

			if(timeElapsed >= delayedClose){
				isDelaying = false;
				timeElapsed = 0;
				if(callback != null){
					gameObject.SetActive(false);
					callback();
				}
			}
		}
	}

	public void showText(){
		timeElapsed = 0;
		isShowing = true;
		isHiding = false;
		Debug.Log("SHOW");
	}

	public void hideText(){
		timeElapsed = 0;
		isShowing = false;
		isHiding = true;
		Debug.Log("HIDE");
	}

	public void hide(){
		// With no callback set, neither path deactivates the object.
		if(delayedClose == 0){
			if(callback != null){
				gameObject.SetActive(false);
				callback();
			}
		} else {
			isDelaying = true;
			timeElapsed = 0;
		}
	}

	public void show(BattleCallback callback){
		this.callback = callback;
		gameObject.SetActive(true);
	}
}
