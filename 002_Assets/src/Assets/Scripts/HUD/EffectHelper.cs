/*
 * Drives one HUD icon that stands for a group of effects sharing an icon. It keeps the effect
 * list, takes isPermanent from the first effect added, and fades its two images through
 * coroutines: Blink pulses the overlay, while Appear and Dissappear fade the main icon. A
 * coroutine cannot be started on an inactive object, so in that case the end color is set at once
 * instead. OnDisable stops running fades and hides both images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class EffectHelper : MonoBehaviour
{
    public Image imageIcon;
    public Image imageIconOverlay;
    public Boolean isPermanent;
    public int index;
    public Text textDuration;

    public SpriteWithMask spriteWithMask;

    public List<Effect> effects;

    /// <summary>
    /// Both images start fully transparent, so the icon shows only once appear runs.
    /// </summary>
    public void initWithSprite(Sprite sprite, Sprite alpha)
    {
        this.spriteWithMask.setSprites(sprite, alpha);

        this.imageIconOverlay.sprite = sprite;
        this.imageIconOverlay.color = new Color(1, 1, 1, 0);

        this.imageIcon.color = new Color(1, 1, 1, 0);
        this.textDuration.text = string.Empty;
    }

    public void updateEffectDuration()
    {

    }

    void OnDisable()
    {
        this.StopAllCoroutines();

        this.imageIconOverlay.color = new Color(1, 1, 1, 0);

        this.imageIcon.color = new Color(1, 1, 1, 0);
    }

    public void addEffect(Effect effect)
    {
        if (this.effects == null)
        {
            this.effects = new List<Effect>();
        }
        
        // The same Effect instance is never listed twice; a repeat is logged and ignored.
        if (this.effects.Contains(effect))
        {
            Debug.LogWarning("Effect collection item allready contains effect!. Skipping...");
            return;
        }
        
        this.effects.Add(effect);
        
        // Only the first effect decides permanence; later ones leave it unchanged until
        // clearEffects resets it.
        if (this.effects.Count == 1)
        {
            this.isPermanent = effect.isPermanent;
        }
        
        this.updateEffectDuration();
    }

    /// <summary>
    /// Only the list changes here; the visuals stay as they are, and EffectsHelper drops the item
    /// once its list is empty.
    /// </summary>
    public void removeEffect(Effect effect)
    {
        if (this.effects != null)
        {
            this.effects.Remove(effect);
        }
    }

    public bool containsEffect(Effect effect)
    {
        if (this.effects != null)
        {
            return this.effects.Contains(effect);
        }
        return false;
    }

    public void clearEffects()
    {
        if (this.effects != null)
        {
            this.effects.Clear();
        }

        this.isPermanent = false;

        this.imageIconOverlay.color = new Color(1, 1, 1, 0);

        this.imageIcon.color = new Color(1, 1, 1, 0);
    }

    public void ping()
    {
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(Blink(0.5f));
        }
        else
        {
            Color newColor = new Color(1, 1, 1, 0);
            this.imageIconOverlay.color = newColor;
        }
    }

    public void appear()
    {
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(Appear(0.1f));
        }
        else
        {
            Color newColor = new Color(1, 1, 1, 1);
            this.imageIcon.color = newColor;
        }

        // An appearing icon is moved to the front of its parent's children, and a disappearing one
        // to the back.
        this.transform.SetAsFirstSibling();
    }

    public void dissappear()
    {
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(Dissappear(0.1f));
        }
        else
        {
            Color newColor = new Color(1, 1, 1, 0);
            this.imageIcon.color = newColor;
        }

        this.transform.SetAsLastSibling();
    }

    IEnumerator Blink(float aTime)
    {
        float t = 0f;
        while (t < 1f)
        {
            // sin(t·π) rises from 0 to 1 and back to 0, so with aTime 0.5 the overlay peaks at
            // about 0.25 seconds.
            float k = Mathf.Sin(t * Mathf.PI);
            Color newColor = new Color(1, 1, 1, k);
            this.imageIconOverlay.color = newColor;
            
            yield return null;
            t += Time.deltaTime / aTime;
        }
        
        this.imageIconOverlay.color = new Color(1, 1, 1, 0);
    }
    
    IEnumerator Appear(float aTime)
    {
        float t = 0f;
        while (t < 1f)
        {
            Color newColor = new Color(1, 1, 1, t);
            this.imageIcon.color = newColor;
            
            yield return null;
            // t grows by frame time over duration: at 60 frames per second a 0.1 second fade takes
            // about six frames.
            t += Time.deltaTime / aTime;
        }

        // The loop stops with the last alpha below 1, so the final value is set exactly.
        this.imageIcon.color = new Color(1, 1, 1, 1);
    }

    IEnumerator Dissappear(float aTime)
    {
        float t = 0f;
        while (t < 1f)
        {
            Color newColor = new Color(1, 1, 1, 1 - t);
            this.imageIcon.color = newColor;
            
            yield return null;
            t += Time.deltaTime / aTime;
        }
        
        this.imageIcon.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Returns the largest durationElapsed among the effects, so 3 and 7 give 7. It returns 0 for a
    /// permanent group or when no list exists.
    /// </summary>
    public int getElapsedDuration()
    {
        if (this.effects != null && !this.isPermanent)
        {
            int time = 0;
            foreach (Effect eff in this.effects)
            {
                time = Mathf.Max(eff.durationElapsed, time);
            }
            return time;
        }
        return 0;
    }
}
