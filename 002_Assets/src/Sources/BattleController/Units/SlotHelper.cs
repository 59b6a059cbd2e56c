/*
 * Pushes a battle slot's state into its Unity UI parts. Health fills a bar and prints a rounded
 * number, while cooldown and super skill charge toggle their overlays. Skills and effects pass on
 * to helper components, and ping blinks the selection image through a coroutine that restores the
 * image's color when it ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// The UI of a unit's battle slot: thumbnail, health, cooldown, super skill charge, active skill, effects, selection and root.
public class SlotHelper : MonoBehaviour
{
    public Button selector;
    public Image imageThumbnail;
    public Image imageSelection;
    public Image imageInactive;
    public Image imageHealth;
    public Text textHealth;
    public GameObject gameObjectDead;
    public Text textCooldown;
    public GameObject gameObjectCooldown;
    public Image imageCharge;
    public GameObject gameObjectCharged;
    public GameObject gameObjectRoot;
    public SlotSkillHelper skillHelper;
    public EffectsHelper effectsHelper;
    public SlotShaker shaker;

    public Color colorDead = new Color(0.4f, 0.4f, 0.4f, 1f);

    /// <summary>
    /// Kept so that setTotalHealth can redraw the bar with the last health set, whichever of the
    /// two is called first.
    /// </summary>
    private float health;
    private float totalHealth;
    private Color pingSavedColor;

    public void setThumbnail(Sprite sprite)
    {
        imageThumbnail.sprite = sprite;
    }

    public void setTotalHealth(float value)
    {
        totalHealth = value;
        setHealth(health);
    }

    public void setHealth(float value)
    {
        // Negative health shows as 0. The bar is health over total, clamped to 0..1, and empty
        // when total is 0: 75 of 100 fills 0.75, and 130 fills it whole but prints 130.
        health = Mathf.Max(0, value);
        imageHealth.fillAmount = totalHealth > 0 ? Mathf.Clamp01(health / totalHealth) : 0;
        textHealth.text = Mathf.RoundToInt(health).ToString();
    }

    public void setAlive(int value)
    {
        gameObjectDead.SetActive(false);
        imageThumbnail.color = Color.white;
        setHealth(value);
    }

    public void setDead()
    {
        gameObjectDead.SetActive(true);
        imageThumbnail.color = colorDead;
        setHealth(0);
    }

    public void setCooldown(int cooldown)
    {
        if (cooldown <= 0)
        {
            textCooldown.text = string.Empty;
            gameObjectCooldown.SetActive(false);
        }
        else
        {
            gameObjectCooldown.SetActive(true);
            // A cooldown of 12 prints as 9.
            textCooldown.text = Mathf.Clamp(cooldown, 1, 9).ToString();
        }
    }

    // the super skill charges over 'total' turns; 'charge' of them are done
    public void updateChargeValues(int charge, int total)
    {
        // Charge 2 of 4 fills half the bar. The charged mark shows once charge reaches total, and
        // never when total is 0.
        imageCharge.fillAmount = total > 0 ? Mathf.Clamp01((float)charge / total) : 0;
        gameObjectCharged.SetActive(total > 0 && charge >= total);
    }

    public void setSkill(int skillIndex, bool isFrozen)
    {
        skillHelper.select(skillIndex, isFrozen);
    }

    public void setInteractable()
    {
        selector.interactable = true;
        imageInactive.gameObject.SetActive(false);
    }

    public void setNotInteractable()
    {
        selector.interactable = false;
    }

    public void addEffect(Effect effect)
    {
        effectsHelper.addEffect(effect);
    }

    public void removeEffect(Effect effect)
    {
        effectsHelper.removeEffect(effect);
    }

    public void ping(float dt, float m)
    {
        // StartCoroutine cannot run on an inactive object, so a hidden slot skips the blink.
        if (gameObject.activeInHierarchy)
        {
            pingSavedColor = imageSelection.color;
            StartCoroutine(Blink(dt, m));
        }
    }

    private IEnumerator Blink(float aTime, float m)
    {
        var t = 0f;
        while (t < 1)
        {
            // Alpha is |sin(t·m·π)| as t goes from 0 to 1, which gives m pulses: with m = 3 the
            // peaks fall at t = 1/6, 1/2 and 5/6.
            var k = Mathf.Abs(Mathf.Sin(t * m * Mathf.PI));
            imageSelection.color = new Color(pingSavedColor.r, pingSavedColor.g, pingSavedColor.b, k);

            yield return null;

            // Unscaled time keeps the blink at aTime seconds even when Time.timeScale is changed
            // or set to 0.
            t += Time.unscaledDeltaTime / aTime;
        }

        imageSelection.color = pingSavedColor;
    }
}
