/*
 * Popup that shows a character's full-size skin image. Awake sizes the frame, icon scale and side
 * masks from the screen aspect ratio. Start hooks clearIcon to the popup's hide event so the
 * sprite is dropped on close. ShowCharSkin loads the sprite and fades the popup in.
 */
using UnityEngine;
using ALTEVEL;

public class PopupCharFullSkin : MonoBehaviour
{
	public SpriteRenderer icon;
	public tk2dSlicedSprite bg_icon;
	public Transform mask_left, mask_right;

	public static PopupCharFullSkin self;
	AEPopup pop;

	void Awake ()
	{
		self = this;
		init ();
		clearIcon();
	}

	void OnDestroy ()
	{
		pop.OnDidHide -= clearIcon;
		self = null;
	}

	void Start ()
	{
		pop = GetComponent<AEPopup>();
		pop.OnDidHide += clearIcon;
	}
	
	void init ()
	{
		// Aspect ratio is capped at 0.8. On a 9:16 screen, 0.5625 × 1024 × 0.3 = 172.8, which
		// truncates to 172, giving a 516 × 688 frame.
		int w = (int)(Mathf.Clamp((float)Screen.width / (float)Screen.height, 0f, 0.8f) * 1024f * 0.3f);
		int _w = w * 3;
		int _h = w * 4;
		icon.transform.localScale = Vector3.one * (0.5f * (((float)(_w - 13)) / 768f));

		bg_icon.dimensions = new Vector2 (_w, _h);

		Vector3 p = mask_left.transform.localPosition;
		// Puts the masks symmetrically at ± half of the frame width less 15 px, converted to units
		// by R.pixelToUnitCoef.
		p.x = -R.pixelToUnitCoef * (_w - 15) * 0.5f;
		mask_left.transform.localPosition = p;
		p.x = -p.x;
		mask_right.transform.localPosition = p;
	}

	void clearIcon ()
	{
		icon.sprite = null;
	}

	public void ShowCharSkin (string skin)
	{
		icon.sprite = ResourcesLoader.Load<Sprite> (skin, ResourcesLoaderType.CharactersFullIcon);
		pop.Show (AEPopup.AnimationMode.Fade);
	}
}
