/*
 * Shows a single combat result over a background image: a number for damage, heal or critical, or
 * a word for miss, evade, reflect or immune. An optional blocked marker can be added, and the item
 * hides again after timeAlive seconds of real time. The public show picks the background and the
 * text, then the private show restarts the lifetime. Update counts the time, and hide deactivates
 * the object. hideNextFrame lets a caller cut the display short after a brief delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using AE;

public class UIPanelMessageItem : MonoBehaviour
{
    /// <summary>
    /// Blocked is not one of these types; it is a separate flag on show with its own image.
    /// </summary>
    public enum ImageBackType
    {
        RAW,
        MISS,
        EVADE,
        REFLECT,
        CRITICAL,
        IMMUNE,
        HEAL,

    }

    public Image imageBlocked;
    public Image imageCrit;
    public Image imageEvade;
    public Image imageHeal;
    public Image imageImmune;
    public Image imageMiss;
    public Image imageRaw;
    public Image imageReflect;
    [HideInInspector]
    public Image imageLast;
    public Text textValue;
    public bool autoHide = true;
    public float timeAlive = 1.0f;
    public Color colorDamage;
    public Color colorHeal;
    public Color colorCritical;
    private float timeAliveElapsed;
    /// <summary>
    /// Built on the first show, mapping each enum value to its image field.
    /// </summary>
    private Dictionary<ImageBackType, Image> dict;

    public void show(ImageBackType type, bool blocked, float value)
    {
        if (dict == null)
        {
            dict = new Dictionary<ImageBackType, Image>();
            dict[ImageBackType.MISS] = imageMiss;
            dict[ImageBackType.REFLECT] = imageReflect;
            dict[ImageBackType.IMMUNE] = imageImmune;
            dict[ImageBackType.EVADE] = imageEvade;
            dict[ImageBackType.CRITICAL] = imageCrit;
            dict[ImageBackType.HEAL] = imageHeal;
            dict[ImageBackType.RAW] = imageRaw;
        }

        if (imageLast)
        {
            imageLast.gameObject.SetActive(false);
            imageLast = null;
        }

        // imageLast records the image mapped to the type. The background that is actually
        // activated is imageCrit for CRITICAL and imageRaw for every other type.
        imageLast = dict[type];
        // The text starts hidden, and each case turns it back on.
        textValue.gameObject.SetActive(false);
        if (type == ImageBackType.CRITICAL)
        {
            imageCrit.gameObject.SetActive(true);
        }
        else
        {
            imageRaw.gameObject.SetActive(true);
        }

        switch (type)
        {
            // The four word results share one fixed colour, take localized text by string id and
            // ignore value.
            case ImageBackType.MISS:
                textValue.color = AE.Mathg.ColorIntToFloat(255, 208, 144);
                textValue.text = LocalLang.findTextWithStringId("battle_miss");
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.REFLECT:
                textValue.color = AE.Mathg.ColorIntToFloat(255, 208, 144);
                textValue.text = LocalLang.findTextWithStringId("battle_reflect");
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.IMMUNE:
                textValue.color = AE.Mathg.ColorIntToFloat(255, 208, 144);
                textValue.text = LocalLang.findTextWithStringId("battle_immune");
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.EVADE:
                textValue.color = AE.Mathg.ColorIntToFloat(255, 208, 144);
                textValue.text = LocalLang.findTextWithStringId("battle_evade");
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.HEAL:
                textValue.color = colorHeal;
                // Values under 10 in magnitude keep one decimal, and larger ones are floored: 3.46
                // shows as 3.5, 12.7 as 12 and -12.7 as -13. The decimal separator follows the
                // current culture.
                textValue.text = Mathf.Abs(value) < 10.0f ? string.Format("{0:0.0}", value) : string.Format("{0}", (int)Mathf.Floor(value) );
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.RAW:
                textValue.color = colorDamage;
                textValue.text = Mathf.Abs(value) < 10.0f ? string.Format("{0:0.0}", value) : string.Format("{0}", (int)Mathf.Floor(value));
                textValue.gameObject.SetActive(true);
                break;

            case ImageBackType.CRITICAL:
                textValue.color = colorCritical;
                textValue.text = Mathf.Abs(value) < 10.0f ? string.Format("{0:0.0}", value) : string.Format("{0}", (int)Mathf.Floor(value));
                textValue.gameObject.SetActive(true);
                break;
        }

        imageBlocked.gameObject.SetActive(blocked);
        show();
    }

    private void show()
    {
        // An item shown again while still visible is switched off first, so it goes through a full
        // disable and re-enable.
        if (gameObject.activeSelf)
        {
            hide();
        }

        // Cancels a pending hideNextFrame so it cannot cut off the new message.
        this.CancelInvoke("hide");
        this.timeAliveElapsed = 0.0f;
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Unscaled time keeps the lifetime running while the game's time scale is zero.
        timeAliveElapsed += Time.unscaledDeltaTime;
        if (timeAliveElapsed >= timeAlive)
        {
            hide();
        }
    }

    /// <summary>
    /// Hides after 0.1 s through Invoke and replaces any earlier pending hide.
    /// </summary>
    public void hideNextFrame()
    {
        this.CancelInvoke("hide");
        Invoke("hide", 0.1f);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

}
