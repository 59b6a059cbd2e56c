using UnityEngine;
using UnityEngine.UI;

// A bar (health) shown as the fill of an image: actual of total.
public class SliderWithImage : MonoBehaviour {

    public Image imageFill;

    public void setValue(float actual, float total)
    {
        imageFill.fillAmount = total > 0 ? Mathf.Clamp01(actual / total) : 0;
    }
}
