/*
 * Plays tex as a frame sequence at FPS into two normal-texture slots whose frame offsets differ.
 * It crossfades _LerpVal between them over a lerpDif-frame window near the end of each pass. After
 * each window the blend direction flips and one slot jumps ahead, so the two slots keep taking
 * turns.
 */
using UnityEngine;

public class WaveAnim : MonoBehaviour {

	public Material waterMaterial;
	public Texture2D[] tex;

	[Range (5,50)]
	public int FPS = 30;
	private int lerpDif = 36;

	private float indexf;
	private int index;
	private int lvl = 0;
	private float lerpLast = -1f;
	
	private float f1;
	private float f2 = 1f;
	
	private int add1 = 0;
	private int add2 = 0;

	void Start () {
		waterMaterial.SetFloat( "_LerpVal", 0f );
		// Slot 1 starts length minus lerpDif frames ahead of slot 0.
		add2 = tex.Length - lerpDif;
	}
	
	void Update () {
	
		int length = tex.Length;
	
		indexf += Time.deltaTime * FPS;

		// Example with 100 textures: the first blend window covers frames 64 to 99, the next one
		// 128 to 163.
		float beg = length - lerpDif + lvl * (length - lerpDif);
		float end = beg + lerpDif - 1;

		float f = Mathf.InverseLerp( beg, end, Mathf.Clamp( indexf, beg, end ) );
		float lerpVal = Mathf.Lerp( f1, f2, f );

		if ( f == 1f ) {
			++lvl;
			// The slot whose weight was 0 jumps ahead by two passes, 128 frames in the example,
			// before f1 and f2 swap.
			if ( f1 == 0f ) add1 += 2 * (length - lerpDif);
			if ( f2 == 0f ) add2 += 2 * (length - lerpDif);

			float tempF = f1;
			f1 = f2;
			f2 = tempF;
		}

		// The shader value is written only when it changes.
		if ( lerpLast != lerpVal ) {
			lerpLast = lerpVal;
			waterMaterial.SetFloat( "_LerpVal", lerpVal );
		}
		
		int i = Mathf.FloorToInt( indexf );
		// Textures change only when the integer frame changes, and indices wrap modulo the texture
		// count.
		if ( i != index ) {
			index = i;
			waterMaterial.SetTexture( "_NormalTex0", tex[(add1 + index) % length] );
			waterMaterial.SetTexture( "_NormalTex1", tex[(add2 + index) % length] );
		}
	}
}
