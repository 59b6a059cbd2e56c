/*
 * Keeps a gold counter of its own, which starts at zero in Awake and is not read from player data.
 * The counter is shown in a label with the same fly-up change popup used for gems. Callers push
 * totals through UpdateGold or AddGold, or add with custom popup positions through
 * AddGoldAnimated.
 */
using UnityEngine;

public class AETopMenuGold : MonoBehaviour
{
    public TMPro.TextMeshPro goldQuantity;
    public TMPro.TextMeshPro lb_anim_change;
    public tk2dBaseSprite icon_anim_change;
    public Vector3 pos_anim_top;
    public Vector3 pos_anim_bottom;

    public int Gold { get; private set; }

    public static AETopMenuGold self;
    public static readonly float animTime = 1f;

    void Awake()
    {
        self = this;
        Gold = 0;
        goldQuantity.text = AE.Utils.ShortNumber(Gold);
        lb_anim_change.color = Color.clear;
        icon_anim_change.color = Color.clear;
    }

    void OnDestroy()
    {
        self = null;
    }

    void anim_change_val(int newVal, Vector3 bottom, Vector3 top)
    {
        lb_anim_change.text = (newVal >= 0 ? "+" : "") + newVal;
        lb_anim_change.color = Color.white;
        icon_anim_change.color = Color.white;

        // Gains rise from bottom to top and losses fall from top to bottom. With animTime 1 the
        // fade starts after 0.5 s and lasts 0.5 s.
        lb_anim_change.transform.localPosition = newVal >= 0 ? bottom : top;
        AE.Tween.Create(lb_anim_change.transform, AE.TweenParam.Position, animTime).RangeEnd(newVal >= 0 ? top : bottom).LerpMode(AE.TweenMode.Smooth).Start();
        AE.Tween.Create(lb_anim_change.transform, AE.TweenParam.TextMeshProColor, animTime * 0.5f).Delayed(animTime * 0.5f).RangeEnd(Color.clear).LerpMode(AE.TweenMode.Smooth).Start();
        AE.Tween.Create(icon_anim_change.transform, AE.TweenParam.tk2dSpriteColor, animTime * 0.5f).Delayed(animTime * 0.5f).RangeEnd(Color.clear).LerpMode(AE.TweenMode.Smooth).Start();
    }

    public void AddGoldAnimated(int addGold, Vector3 bottom, Vector3 top)
    {
        if (addGold != 0)
        {
            anim_change_val(addGold, bottom, top);

            Gold += addGold;
            if (goldQuantity != null)
            {
                // The label tween starts from the value parsed out of the label's current text, so
                // that text must be a plain integer for int.Parse to succeed.
                AE.Utils.AnimateLabelNumberText(goldQuantity, int.Parse(goldQuantity.text), Gold, 0.4f);
            }
        }
    }

    public void AddGold(int addGold, bool animated = false)
    {
        UpdateGold(Gold + addGold, animated);
    }

    public void UpdateGold(int gold, bool animated = false)
    {
        // An unchanged total returns early, so no popup or tween runs. For example, Gold 100 and
        // UpdateGold(70, true) show -30 falling from top to bottom.
        if (Gold == gold) return;

        if (animated)
        {
            anim_change_val(gold - Gold, pos_anim_bottom, pos_anim_top);
        }

        int lastValue = Gold;
        Gold = gold;

        if (goldQuantity != null)
        {
            AE.Utils.AnimateLabelNumberText(goldQuantity, lastValue, gold, 0.4f);
        }
    }
}
