/*
 * Keeps the sprite's alpha within minAlpha..maxAlpha in LateUpdate, after other scripts have set
 * its color that frame.
 */
using UnityEngine;

public class AlphaLimit_tk2dSprite : MonoBehaviour {
	tk2dBaseSprite s;
	public float minAlpha;
	public float maxAlpha;
	// Use this for initialization
	void Awake () {
		s=GetComponent<tk2dBaseSprite>();
	}
	
	void LateUpdate(){
		Color limitColor=s.color;
		if(s.color.a>maxAlpha){
			limitColor.a=maxAlpha;
			s.color=limitColor;
		}else if(s.color.a<minAlpha){
			limitColor.a=minAlpha;
			s.color=limitColor;
		}
	}
}
