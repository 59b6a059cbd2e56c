/*
 * Shows the player's gem count in the top bar and animates changes to it. The count itself lives
 * in the status bar info reached through AETopMenu, so AETopMenu.self must exist whenever Gems is
 * read or written. Every change ends in UpdateGems or AddGemsAnimated, which write the new total,
 * tween the label from the old number to the new one and can fly a +N or -N popup. While the
 * component is enabled, a coroutine lights a glow when a free gems video can be watched.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AETopMenuGems : MonoBehaviour
{
    public tk2dBaseSprite icon;
    public TMPro.TextMeshPro lb_gems_count;
    public TMPro.TextMeshPro lb_anim_change;
    public tk2dBaseSprite icon_anim_change;
    public Vector3 pos_anim_top;
    public Vector3 pos_anim_bottom;
    public GameObject glow;

    /// <summary>
    /// Reads and writes the gem total stored in AETopMenu's Info, converting between int and the
    /// SafeInt the info holds.
    /// </summary>
    public int Gems
    {
        get
        {
            return (int)AETopMenu.self.Info.gems;
        }

        private set
        {
            AETopMenu.self.Info.gems = (Saga.Security.SafeInt)value;
        }
    }
    public static AETopMenuGems self;
    public static readonly float animTime = 1.5f;

    void Awake()
    {
        self = this;
        lb_anim_change.color = Color.clear;
        icon_anim_change.color = Color.clear;
        glow.SetActive(false);
    }

    void OnDestroy()
    {
        self = null;
    }

    void OnEnable()
    {
        StartCoroutine("coCheckFreeGems");
    }

    void OnDisable()
    {
        StopCoroutine("coCheckFreeGems");
    }

    /// <summary>
    /// A non-negative change starts at pos1 and moves to pos2, and a negative one moves the other
    /// way. With animTime 1.5 the move lasts 1.5 s. Label and icon stay opaque for 0.75 s, then
    /// fade to clear over the last 0.75 s.
    /// </summary>
    void anim_change_val(int newVal, Vector3 pos1, Vector3 pos2)
    {
        lb_anim_change.text = (newVal >= 0 ? "+" : "") + newVal;
        lb_anim_change.color = Color.white;
        icon_anim_change.color = Color.white;

        lb_anim_change.transform.localPosition = newVal>=0 ? pos1 : pos2;
        AE.Tween.Create(lb_anim_change.transform, AE.TweenParam.Position, animTime).RangeEnd(newVal >= 0 ? pos2 : pos1).LerpMode(AE.TweenMode.Smooth).Start();
        AE.Tween.Create(lb_anim_change.transform, AE.TweenParam.TextMeshProColor, animTime*0.5f).Delayed(animTime * 0.5f).RangeEnd(Color.clear).LerpMode(AE.TweenMode.Smooth).Start();
        AE.Tween.Create(icon_anim_change.transform, AE.TweenParam.tk2dSpriteColor, animTime*0.5f).Delayed(animTime * 0.5f).RangeEnd(Color.clear).LerpMode(AE.TweenMode.Smooth).Start();
    }

    public void AddGemsAnimated(int addGold, Vector3 bottom, Vector3 top)
    {
        if (addGold != 0)
        {
            anim_change_val(addGold, bottom, top);

            // The old total is captured before the add, so the label tweens from the previous
            // count to the new one.
            int lastGems = Gems;
            Gems += addGold;
            AE.Utils.AnimateLabelNumberText(lb_gems_count, lastGems, Gems, 0.4f);
        }
    }

    /// <summary>
    /// Sums only gem currency rewards in the list. For example, gem entries of 5 and 10 plus
    /// anything else give 15. Nothing happens when that sum is zero.
    /// </summary>
    public void AddGems(InventoryItemInfoList items, bool animated = false)
    {
        int fromFriends = 0;
        foreach (var item in items)
        {
            if (item.itemType == Saga.Common.RewardItemType.currency && item.currency.currencyType == Saga.Common.CurrencyType.Gems)
            {
                 fromFriends += item.currency.count;
            }
        }

        if (fromFriends != 0)
        {
            UpdateGems(Gems + fromFriends, animated);
        }
    }

    public void AddGems(int addGems, bool animated = false)
    {
        if (addGems != 0) 
        {
            UpdateGems(Gems + addGems, animated);
        }
    }

    public void UpdateGems(int gems, bool animated = false)
    {

        int lastGems = Gems;
        if (animated)
        {
            // The delta is taken before Gems is overwritten. For example, 120 stored and 100
            // requested shows -20.
            anim_change_val(gems - Gems, pos_anim_bottom, pos_anim_top);
        }
        Gems = gems;

        if (lb_gems_count != null)
        {
            AE.Utils.AnimateLabelNumberText(lb_gems_count, lastGems, Gems, 0.4f);
        }
    }

    /// <summary>
    /// Checks ads initialization only once. If ads are not ready, the coroutine ends at once and
    /// the glow keeps its state until the component is enabled again. Otherwise it polls every
    /// second for as long as it runs, and toggles the glow only when its state changes. It is
    /// started and stopped by name so OnDisable can halt it.
    /// </summary>
    IEnumerator coCheckFreeGems()
    {
        if (AdsManager.Instance.IsInitialized)
        {
            while (true)
            {
                if (AE.PlayerData.Initialized)
                {
                    RewardingVideoItem rvi = AE.PlayerData.RewardingVideoList.Find(obj => obj.type == RewardingVideoType.IAPShopFreeGems);
                    if(rvi!=null && rvi.IsReady && AdsManager.Instance.CanPlayVideoNow)
                    {
                        if(!glow.activeSelf)
                        {
                            glow.SetActive(true);
                        }
                    }
                    else
                    {
                        if(glow.activeSelf)
                        {
                            glow.SetActive(false);
                        }
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
