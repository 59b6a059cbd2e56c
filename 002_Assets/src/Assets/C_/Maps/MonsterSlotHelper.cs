/*
 * Drives one monster slot's on-screen display: the health slider, cooldown counter, boss and
 * charged badges, effect icons, a speech balloon, and a blinking selection sprite. Most methods
 * forward to linked child components or toggle GameObjects. showBaloon also starts a two-second
 * blink. ping saves the selection sprite's colour, and the Blink coroutine reuses that saved RGB
 * on every frame, changing only alpha and ending fully transparent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Saga;
using Saga.Database.Entities;

public class MonsterSlotHelper : MonoBehaviour {

    public GameObject monsterBar;
    public SliderWithImage sliderHealth;
    public EffectsHelper effectsHelper;
    public SpriteRenderer spriteRendererSelection;

    public Text textCooldown;
    public GameObject gameObjectCooldown;
    public GameObject groupIsBoss;
    public GameObject groupIsMiniBoss;
    public GameObject groupIsCharged;
    public GameObject groupIconIsCharged;
    public GameObject selectedArrow;

    public Canvas Canvas;
    public UIPanelMessages messages;
    public Animator animatorRoot;
    public Animator animatorImmune;
    public SlotShaker shaker;

    public Animator imageBarOverlayAnim;
    public BaloonHelper baloon;

    private Color _pingSavedColorRGB;

    public void showBaloon(string text, float time)
    {
        baloon.show(text, time);
        // Blinks for 2 seconds of unscaled time, with the alpha passing through two sine
        // half-periods.
        ping(2, 2);
    }

    public void hideBaloon()
    {
        baloon.hide();
    }

    public void setHealth(float actual, float total)
    {

        sliderHealth.setValue(actual, total);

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
            // Values above 9 display as "9", so the counter stays one digit; for example, 12 shows
            // "9".
            textCooldown.text = Mathf.Clamp(cooldown,1,9).ToString();
        }
    }

    public void ping(float dt, float m)
    {
        // Coroutines cannot start on an inactive object, so the ping is skipped while the slot is
        // hidden.
        if (gameObject.activeInHierarchy)
        {
            _pingSavedColorRGB = spriteRendererSelection.color;
            StartCoroutine(Blink(dt, m));
        }
    }

    private IEnumerator Blink(float aTime, float m)
    {
        var t = 0f;
        while (t < 1)
        {
            // Alpha is |sin(t·m·π)| as t runs from 0 to 1; with m = 2 it pulses 0→1→0 twice, and t
            // = 0.25 gives k = 1.
            var k = Mathf.Abs(Mathf.Sin(t * m * Mathf.PI));

            var newColor = new Color(_pingSavedColorRGB.r, _pingSavedColorRGB.g, _pingSavedColorRGB.b, k);
            spriteRendererSelection.color = newColor;

            yield return null;

            // Unscaled time keeps the blink running while Time.timeScale is 0; t reaches 1 after
            // aTime seconds.
            t += Time.unscaledDeltaTime / aTime;
        }

        // The final frame forces alpha to 0, so the sprite ends hidden whatever the last sampled k
        // was.
        spriteRendererSelection.color = new Color(_pingSavedColorRGB.r, _pingSavedColorRGB.g, _pingSavedColorRGB.b, 0.0f);
    }

    public void setEmpty()
    {
        clearEffects();
        clearAttributes();
    }

    public void addEffect(Effect effect)
    {
        effectsHelper.addEffect(effect);
    }

    public void removeEffect(Effect effect)
    {
        effectsHelper.removeEffect(effect);
    }

    public void updateEffect(Effect effect)
    {
        effectsHelper.updateEffect(effect);
    }

    public void clearEffects()
    {
        effectsHelper.clearEffects();
    }

    public void clearAttributes()
    {
        // Only these two groups are hidden; the mini-boss badge and the charged icon keep their
        // current state.
        groupIsBoss.SetActive(false);
        groupIsCharged.SetActive(false);
    }

    /// <summary>
    /// 0 hides both badges, 1 and 3 show only the mini-boss badge, and 2 shows both; any other
    /// value leaves them unchanged.
    /// </summary>
    public void setBossType(int value)
    {
        if (value == 0)
        {
            groupIsBoss.SetActive(false);
            groupIsMiniBoss.SetActive(false);
        }
        else if (value == 1)
        {
            groupIsBoss.SetActive(false);
            groupIsMiniBoss.SetActive(true);
        }
        else if (value == 2)
        {
            groupIsBoss.SetActive(true);
            groupIsMiniBoss.SetActive(true);
        }
        else if (value == 3)
        {
            groupIsBoss.SetActive(false);
            groupIsMiniBoss.SetActive(true);
        }
    }

    public void setIsCharged(bool value)
    {
        groupIsCharged.SetActive(value);
        groupIconIsCharged.SetActive(value);
    }

    public void show()
    {
        Canvas.gameObject.SetActive(true);
        monsterBar.SetActive(true);
    }

    /// <summary>
    /// Only the bar is turned off; the Canvas stays as it is, and show re-activates both.
    /// </summary>
    public void hide()
    {
        monsterBar.SetActive(false);
    }

}
