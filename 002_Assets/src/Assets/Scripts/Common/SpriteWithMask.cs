/*
 * Sets a UI Image's sprite; with an alpha sprite given, it assigns a new material copy with the
 * sprite texture as _MainTex and the mask texture as _AlphaTex, otherwise it clears the material.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteWithMask : MonoBehaviour {

	CanvasRenderer canvasRenderer;
	public Material material;
	Image image;

	public void setSprites(Sprite c, Sprite a = null){
		if (image == null) {
			image = GetComponent<Image>();
		}
		image.sprite = c;
		if (a != null) {
			var mat = Instantiate(material);
			mat.SetTexture("_MainTex", c.texture);
			mat.SetTexture ("_AlphaTex", a.texture);
			image.material = mat;
		} else {
			image.material = null;
		}
	}
}
