using UnityEngine;
using UnityEngine.UI;

// The loading bar the flowgraph drives (SetLoadingProgress): the last one woken is current; its fill moves toward
// the value set, or jumps there at once.
public class UILoadingBar : MonoBehaviour
{
	public static UILoadingBar current;

	public Image imageFill;
	public float fillSpeed = 2f;
	private float newValue;

	void Awake()
	{
		current = this;
	}

	void OnDestroy()
	{
		if (current == this)
			current = null;
	}

	public void show()
	{
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}

	public void setValue(float value, bool immediate = false)
	{
		newValue = Mathf.Clamp01(value);
		if (immediate)
			imageFill.fillAmount = newValue;
	}

	void Update()
	{
		imageFill.fillAmount = Mathf.MoveTowards(imageFill.fillAmount, newValue, Time.unscaledDeltaTime * fillSpeed);
	}
}
