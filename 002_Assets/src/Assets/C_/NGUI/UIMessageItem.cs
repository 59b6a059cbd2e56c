/*
 * A floating text message that appears on init and fades out by itself. Update drives the
 * CanvasGroup alpha over totalTime seconds and then deactivates the object, which also stops
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMessageItem : MonoBehaviour {

    public Text textTitle;
    public static float totalTime = 1.25f;
    /// <summary>
    /// Font sizes chosen by the size index passed to init; only 0 and 1 are valid.
    /// </summary>
    public static int[] sizes = new int[] { 60, 70 };
    public CanvasGroup group;

    private float elapsedTime = 0.0f;

    public void init(string text, Color color, int size)
    {
        textTitle.fontSize = sizes[size];
        textTitle.text = text;
        // The text colour is forced to full alpha, because the CanvasGroup alone handles the fade.
        textTitle.color = new Color(color.r, color.g, color.b, 1); 

        elapsedTime = 0.0f;
        gameObject.SetActive(true);
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;

        var t = Mathf.Clamp01(elapsedTime / totalTime);

        // The sine is scaled by 5 and clamped, which gives a quick fade-in, a long plateau at 1
        // and a quick fade-out. With 1.25 s each ramp lasts about 0.08 s.
        var y = Mathf.Clamp01(Mathf.Sin(t * Mathf.PI ) * 5);

        group.alpha = y;

        if (elapsedTime >= totalTime)
        {
            gameObject.SetActive(false);
        } 
    }
}
