/*
 * Lays out the tier tab strip once at Start: five tier buttons and four separator bars, spaced
 * step units apart along x. The first button and the first bar are the inspector samples
 * themselves, and the rest are clones reparented beside them, so the samples are moved and changed
 * at runtime. Each button gets its tier sprite and a ShowTierN action, which MercenariesButton
 * handles.
 */
using System;
using UnityEngine;
public class MercenariesTiersTab : MonoBehaviour
{
    public MercenariesButton bt_sample; //used as sample. changed on runtime
    public Transform bar_sample; //used as sample. changed on runtime

    /// <summary>
    /// Horizontal distance between neighbouring button centres, in local units.
    /// </summary>
    float step = 4.4f;
    void Start() 
    {
        for(int i=0; i<5; i++)
        {
            MercenariesButton button = (i == 0 ? bt_sample : Instantiate(bt_sample));
            button.transform.parent = bt_sample.transform.parent;
            // Centres the five buttons on x = 0: with step 4.4, i = 0..4 gives -8.8, -4.4, 0, 4.4
            // and 8.8.
            button.transform.localPosition = new Vector3(-2 * step + i * step, -0.002f, -0.001f);	
            button.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(108, 66);
            
            SpriteSplit spriteSplit = new SpriteSplit();	
            SpriteManager.findManagerByNameOrAdd("tiers").findSpriteAndMaskByName("tier_" + (i+1), out spriteSplit.rgb, out spriteSplit.a);

            AE.Utils.SetSplitSprite(button.transform.GetChild(0).GetComponent<SpriteRenderer>(), spriteSplit);

            switch(i) 
            {
                case 0: button.action = MercenariesButton.Action.ShowTier1; break;
                case 1: button.action = MercenariesButton.Action.ShowTier2; break;
                case 2: button.action = MercenariesButton.Action.ShowTier3; break;
                case 3: button.action = MercenariesButton.Action.ShowTier4; break;
                case 4: button.action = MercenariesButton.Action.ShowTier5; break;
            }

            // Draw bars
            if(i < 4) {
                Transform bar = (i == 0 ? bar_sample : (Transform) Instantiate(bar_sample));
                bar.parent = bar_sample.parent;
                // Each bar sits halfway between two buttons: -6.6, -2.2, 2.2 and 6.6 for i = 0..3.
                bar.localPosition = new Vector3(-1.5f * step + i * step, 0.03f, -0.002f);	
            }
        }
    }
}
