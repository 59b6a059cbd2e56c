/*
 * Smoothly fills a loading bar toward the last value passed to setValue.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga.Common;

public class UILoadPanelProgressBar : MonoBehaviour {
	public Image imageSlider;
	public CanvasGroup group;
	private float newValue = 0;
	public float timeToWait = 1;
	
	public void setValue(float value)
	{
		newValue = (float) value;	
	}
	
	
	// Use this for initialization
	void Start () {
		imageSlider.fillAmount = 0;
		newValue = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Lerp with t = 2 × unscaled delta closes about 3% of the remaining gap per frame at 60
		// fps, so the fill approaches its target gradually.
		imageSlider.fillAmount = Mathf.Lerp(imageSlider.fillAmount, newValue , Time.unscaledDeltaTime * 2);
	}
	
	public void reset()
	{
		imageSlider.fillAmount = 0;
		newValue = 0;	
		
		gameObject.SetActive(false);
	}
}
