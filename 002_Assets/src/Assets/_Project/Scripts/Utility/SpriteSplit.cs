/*
 * Holds two public Sprite references, which the parameterless constructor leaves null.
 */
using UnityEngine;

public class SpriteSplit {

	public Sprite rgb, a;

	public SpriteSplit() {
	}

	public SpriteSplit(Sprite rgb, Sprite a) {
		this.rgb = rgb;
		this.a = a;
	}
}
