/*
 * Keeps the HUD row of effect icons, with one spawned EffectHelper per group of effects that share
 * the same small icon and Rate. Adding an effect joins a matching item or spawns and sets up a new
 * one. Removing the last effect of an item drops it from the list and hands its object back to the
 * spawner. The other calls route ping, appear, dissappear and update to the matching item.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsHelper : UISpawner
{
    public List<EffectHelper> items;

    /// <summary>
    /// The list is created in Awake so it exists before any effect is added.
    /// </summary>
    void Awake()
    {
        this.initialize();
    }

    void initialize()
    {
        items = new List<EffectHelper>();
        this.clear();
    }

    public void addEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.addEffect(effect);
        }
        else
        {
            item = spawn<EffectHelper>(true);
            
            Sprite sprite;
            Sprite alpha;
            this.getIconForEffect(effect, out sprite, out alpha);
            item.initWithSprite(sprite, alpha);
            
            item.addEffect(effect);
            
            this.items.Add(item);
        }
    }

    void getIconForEffect(Effect effect, out Sprite sprite, out Sprite alpha)
    {
        SpriteManager.findManagerByNameOrAdd("effects").findSpriteAndMaskByName(effect.action.getSmallIcon(), out sprite, out alpha);
    }

    /// <summary>
    /// The grouping key: two effects with the same small icon and Rate 10 share an icon, while Rate
    /// 10 and Rate 20 get two. Null never matches.
    /// </summary>
    bool compareEffect(Effect e1, Effect e2)
    {
        if (e1 == null || e2 == null)
        {
            return false;
        }

        return e1.action.getSmallIcon() == e2.action.getSmallIcon() && e1.action.Rate == e2.action.Rate;
    }

    /// <summary>
    /// Matches by that key, not by instance, so a different Effect object with the same icon and
    /// Rate still finds the item.
    /// </summary>
    EffectHelper findEffectItem(Effect effect)
    {
        foreach (EffectHelper item in this.items)
        {
            if (item.effects != null)
            {
                foreach (Effect eff in item.effects)
                {
                    if (this.compareEffect(eff, effect))
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }

    public void removeEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.removeEffect(effect);

            if (item.effects.Count == 0)
            {
                // The item leaves the list before its object is handed back, so later lookups
                // never find it.
                this.items.Remove(item);
                this.remove(item.gameObject);
            }
        }
    }

    public void pingEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.ping();
        }
    }

    public void appearEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.appear();
        }
    }

    public void dissappearEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.dissappear();
        }
    }

    public void updateEffect(Effect effect)
    {
        EffectHelper item = findEffectItem(effect);
        if (item != null)
        {
            item.updateEffectDuration();
        }
        else
        {
            Debug.LogWarning("Effect item NOT found!");
        }
    }

    public void clearEffects()
    {
        this.items.Clear();
        this.clear();
    }
}
