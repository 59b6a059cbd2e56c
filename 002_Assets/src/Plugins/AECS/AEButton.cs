using UnityEngine;

namespace AE {

// Base of the game's tk2d buttons: takes the presses of its tk2dUIItem, shows the default, clicked and disabled
// sprites on its tk2d sprite, plays its click sound and calls OnClick (or OnDoubleClick / OnLongClick when allowed)
// for the subclass to act on.
[RequireComponent(typeof(tk2dUIItem))]
public class Button:UnityEngine.MonoBehaviour {

	public static readonly float doubleClickTime = 0.3f;
	public static readonly float longClickTime = 0.6f;

	public string tk2dSpriteClicked;
	public string tk2dSpriteDisabled;
	public AudioClip clickSound;
	public bool allowDoubleClick = false;
	public bool allowLongClick = false;

	public event voidEmpty del_OnClick;

	public tk2dUIItem uiItem {get; private set;}
	public Transform trans {get; private set;}
	public tk2dBaseSprite rend2 {get; private set;}

	string tk2dSpriteDefault;
	bool active = true;
	bool highlighted;
	bool pressed;
	bool longClicked;
	float downTime;
	float lastClickTime = float.MinValue;

	public bool Active {
		get{ return active; }
		set{
			if(active != value) {
				active = value;
				OnToogleActive(active);
			}
		}
	}

	// a highlighted button keeps its clicked look (selected tab, chosen option)
	public bool Highlighted {
		get{ return highlighted; }
		set{
			highlighted = value;
			RefreshSprite();
		}
	}

	protected virtual void Awake() {
		trans = transform;
		uiItem = GetComponent<tk2dUIItem>();
		rend2 = GetComponent<tk2dBaseSprite>();
		if(rend2 != null && rend2.CurrentSprite != null)
			tk2dSpriteDefault = rend2.CurrentSprite.name;
	}

	protected virtual void Start() {
		RefreshSprite();
	}

	protected virtual void OnEnable() {
		uiItem.OnDown += _OnDown;
		uiItem.OnUp += _OnUp;
		uiItem.OnClick += _OnClick;
	}

	protected virtual void OnDisable() {
		uiItem.OnDown -= _OnDown;
		uiItem.OnUp -= _OnUp;
		uiItem.OnClick -= _OnClick;
		pressed = false;
		RefreshSprite();
	}

	protected virtual void OnDestroy() {
		del_OnClick = null;
	}

	protected virtual void Update() {
		if(pressed && allowLongClick && !longClicked && Time.unscaledTime - downTime >= longClickTime) {
			longClicked = true;
			OnLongClick();
		}
	}

	public void SetDefaultSpriteName(string spriteName) {
		tk2dSpriteDefault = spriteName;
		RefreshSprite();
	}

	public void SetDisabledSpriteName(string spriteName) {
		tk2dSpriteDisabled = spriteName;
		RefreshSprite();
	}

	// clicks the button from code, as a tap on it would
	public void PerformClick() {
		if(active)
			OnClick();
	}

	protected virtual void OnDown() {
		RefreshSprite();
	}

	protected virtual void OnUp() {
		RefreshSprite();
	}

	protected virtual void OnClick() {
		PlayClickSound();
		if(del_OnClick != null)
			del_OnClick();
	}

	protected virtual void OnDoubleClick() {
		PlayClickSound();
	}

	protected virtual void OnLongClick() {
		PlayClickSound();
	}

	protected virtual void OnToogleActive(bool active) {
		if(!active)
			pressed = false;
		RefreshSprite();
	}

	void _OnDown() {
		if(!active)
			return;
		pressed = true;
		longClicked = false;
		downTime = Time.unscaledTime;
		OnDown();
	}

	void _OnUp() {
		if(!pressed)
			return;
		pressed = false;
		OnUp();
	}

	void _OnClick() {
		if(!active || longClicked)
			return;
		float now = Time.unscaledTime;
		if(allowDoubleClick && now - lastClickTime <= doubleClickTime) {
			// the second tap of a double click is not a click of its own; a third tap starts over
			lastClickTime = float.MinValue;
			OnDoubleClick();
		}
		else {
			lastClickTime = now;
			OnClick();
		}
	}

	void PlayClickSound() {
		if(clickSound == null)
			return;
		AudioSource source = GetComponent<AudioSource>();
		if(source == null)
			source = gameObject.AddComponent<AudioSource>();
		source.PlayOneShot(clickSound);
	}

	void RefreshSprite() {
		if(rend2 == null)
			return;
		string spriteName = tk2dSpriteDefault;
		if(!active && !string.IsNullOrEmpty(tk2dSpriteDisabled))
			spriteName = tk2dSpriteDisabled;
		else if(active && (pressed || highlighted) && !string.IsNullOrEmpty(tk2dSpriteClicked))
			spriteName = tk2dSpriteClicked;
		if(!string.IsNullOrEmpty(spriteName))
			rend2.SetSprite(spriteName);
	}
}

} //ns
