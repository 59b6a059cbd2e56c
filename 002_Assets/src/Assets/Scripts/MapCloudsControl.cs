/*
 * Animates a map mask texture from one region image to another by blending only the pixels that
 * differ. Awake copies regions2D[currentIndex] into a working point-filtered texture bound to the
 * material's _MaskTex. AnimateTo collects the differing pixels with prepare_anim, then the animate
 * coroutine lerps them over about one second and makes targetIndex the new currentIndex when done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapCloudsControl : MonoBehaviour 
{
	private struct PixA
	{
		public int pixX;
		public int pixY;
		public Color c_start;
		public Color c_end;
		
		public PixA(int pixX, int pixY,Color c_start, Color c_end)
		{
			this.pixX = pixX;
			this.pixY = pixY;
			this.c_start = c_start;
			this.c_end = c_end;
		}

		public Color GetLerpColor(float t)
		{
			return Color.Lerp(c_start, c_end, t);
		}
	}

	public Material workingMat;
	public Texture2D[] regions2D;
	public int currentIndex = 0;
	public int targetIndex = 0;

	bool animating = false;
	Texture2D trans2D;

	List<PixA> transPixels = new List<PixA>();

	void Awake()
	{
		Texture2D tex = regions2D[currentIndex];
		trans2D = new Texture2D(tex.width,tex.height,tex.format,false);
		trans2D.filterMode = FilterMode.Point;
		trans2D.SetPixels(tex.GetPixels());
		trans2D.Apply(false);
		
		workingMat.SetTexture("_MaskTex",trans2D);
	}

	public void AnimateTo(int targetIndex)
	{
		// Requests are dropped while a transition runs or when the index already equals
		// targetIndex.
		if(animating || this.targetIndex == targetIndex) return;

		this.targetIndex = targetIndex;
		animating = true;
		
		prepare_anim();
		StartCoroutine(animate());
	}

	void prepare_anim()
	{
		Texture2D tex_start = regions2D[currentIndex];
		Texture2D tex_end = regions2D[targetIndex];

		transPixels.Clear();

		// Textures of different size leave the list empty, so the transition changes no pixels.
		if(tex_start.width != tex_end.width || tex_start.height != tex_end.height)
		{ 
			return;
		}

		int maxX = tex_start.width;
		int maxY = tex_start.height;

		for(int y = 0;y<maxY; ++y)
		{
			for(int x = 0;x<maxX; ++x)
			{
				Color col_start = tex_start.GetPixel(x,y);
				Color col_end = tex_end.GetPixel(x,y);

				if(col_start != col_end)
				{
					transPixels.Add(new PixA(x,y,col_start,col_end));
				}
			}
		}
	}

	IEnumerator animate()
	{
		float step = 0;

		// step grows by frame time and is clamped, so the loop ends on exactly 1; at 60 frames per
		// second that takes about 60 frames.
		while(step != 1)
		{
			step = Mathf.Clamp01(step + Time.deltaTime);

			for(int i = 0; i<transPixels.Count; ++i)
			{
				PixA p = transPixels[i];
				trans2D.SetPixel(p.pixX,p.pixY,p.GetLerpColor(step));
			}
			
			trans2D.Apply(false);
			yield return new WaitForEndOfFrame();
		}

		currentIndex = targetIndex;
		animating = false;
	}

}
