/*
 * Shows a screen-wide tutorial overlay sprite that fades in on Show and out on Hide, starting
 * inactive. Its tk2dUIItem is enabled only while shown, and Hide deactivates the object once the
 * fade ends.
 */
using UnityEngine;

public class TutorialFade : MonoBehaviour {

	private tk2dSlicedSprite sprite;
	private Color c1,c2;
	private bool visible = false;
	private float animTime = .5f;

	public tk2dUIItem uiItem { get; private set; }

	void Awake() {
		uiItem = GetComponent<tk2dUIItem>();
		sprite = GetComponent<tk2dSlicedSprite>();
		c1 = sprite.color;
		c2 = c1; c2.a = 0;
		// Widens the sprite to the screen's aspect at its current height: on 1920x1080 a height of
		// 10 gives a width of about 17.78.
		sprite.dimensions = new Vector2((float)Screen.width/(float)Screen.height * sprite.dimensions.y,sprite.dimensions.y); 
		gameObject.SetActive(false);
	}

	public void Show() {
		// visible keeps a repeated call from restarting a fade already going that way.
		if( !visible ) {
			uiItem.enabled = true;
			visible = true;
			gameObject.SetActive(true);
			sprite.color = c2;
			AE.Tween.Create(transform,AE.TweenParam.tk2dSpriteColor,animTime)
				.RangeEnd(c1).Start();
		}
	}
	public void Hide() {
		if( visible ) {
			uiItem.enabled = false;
			visible = false;
			sprite.color = c1;
			AE.Tween.Create(transform,AE.TweenParam.tk2dSpriteColor,animTime)
				.RangeEnd(c2)
				.SetOnFinish((AE.Tween anim) => {
					gameObject.SetActive(false);
				})
				.Start();
		}
	}

}
