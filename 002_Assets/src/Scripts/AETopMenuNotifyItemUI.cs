/*
 * A top-menu notification button that shows an item's title, icon, pending count and lock state,
 * and forwards clicks to its handler. SetItem ties the item's action to an achievement that gates
 * it: Lottery and Mercenaries are gated, and the other actions are not. A gated button ignores
 * clicks until that achievement is unlocked. The first time it is seen unlocked, it plays the
 * unlock animation once and points the tutorial hand at it. coTimer counts the item's remaining
 * time down in the label once per second.
 */
using AE;
using System.Collections;
using TMPro;
using UnityEngine;

public class AETopMenuNotifyItemUI : Button
{
    public enum Action
    {
        Lottery,
        Mercenaries,
        Ranking,
        Tournament,
        GoblinChest
    }

    public AETopMenuNotifyHandler handler;
    public RedNotifier red;
    public GameObject red_bg;
    public TextMeshPro lb_title;
    public TextMeshPro lb_timer;
    public tk2dBaseSprite icon;
    public LockAnim lock_anim;

    AETopMenuNotifyHandler.Item item;
    /// <summary>
    /// Gating achievement for the current item; None means the button is never blocked.
    /// </summary>
    AchievementIndex index;


    protected override void Awake()
    {
        base.Awake();
        red_bg.SetActive(false);
    }

    protected override void OnDown()
    {
        base.OnDown();
    }

    protected override void OnClick()
    {
        base.OnClick();
        // A gated button forwards the click only after its achievement is unlocked; an ungated one
        // always forwards it.
        if (index != AchievementIndex.None)
        {
            if (AchievementsManager.Instance.IsUnlocked(index))
            {
                handler.ButtonClick(item.action);
            }

        }
        else
        {
            handler.ButtonClick(item.action);
        }
        
    }

    public void SetItem(AETopMenuNotifyHandler.Item item)
    {
        this.item = item;

        // Reset on every call so an item reused for an ungated action does not keep the previous
        // item's gate.
        index = AchievementIndex.None;
        switch (item.action)
        {
            case Action.Lottery:
                index = AchievementIndex.UnlockLottery;
                break;            
            case Action.Mercenaries:
                index = AchievementIndex.UnlockMercenaries;
                break;
            case Action.GoblinChest:
                GetComponent<GCBehaviour>().Reinit();
                break;
        }

        lb_title.text = item.title;
        icon.SetSprite(item.icon);

        // The count badge appears only for a positive count and an unlocked index; otherwise the
        // badge object is hidden.
        if (item.count > 0 && AchievementsManager.Instance.IsUnlocked(index))
            red.AnimateNumber(item.count);
        else
            red.gameObject.SetActive(false);

        //lock anim
        if (index != AchievementIndex.None)
        {            
            if (AchievementsManager.Instance.IsUnlocked(index) == false)
            {
                lock_anim.Show(false);
            }
            else if (AchievementsManager.Instance.IsUnlocked(index) == true)
            {
                // The unlock animation runs once: MarkAsAnimated records it, so later SetItem
                // calls just hide the lock.
                if (AchievementsManager.Instance.IsAnimated(index))
                {
                    lock_anim.gameObject.SetActive(false);
                }
                else
                {
                    lock_anim.Show(true, 0.5f);
                    AchievementsManager.Instance.MarkAsAnimated(index);
                    TutorialHandControl.Instance.PointAt(trans.position + Vector3.forward * -0.5f, 1.0f);
                }
            }          

        }
        else
        {
            lock_anim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// timeLeft is in milliseconds. For example, 3725500 gives 3725 s, so h=1, 125 s remain, m=2
    /// and s=5, shown as "01:02:05".
    /// </summary>
    IEnumerator coTimer()
    {
        // Zero still passes the test, so "00:00:00" is shown for one second before timeLeft goes
        // negative and the loop ends.
        while (item.timeLeft >= 0)
        {
            int total = (int)(item.timeLeft * 0.001f);
            int h = Mathf.FloorToInt(total / 3600.0f);
            total = total - (h * 3600);
            int m = Mathf.FloorToInt(total / 60.0f);
            total = total - (m * 60);
            int s = total;
            lb_timer.text = string.Format("{0}{3}{1}{3}{2}",
                h < 10 ? "0" + h : h.ToString(),
                m < 10 ? "0" + m : m.ToString(),
                s < 10 ? "0" + s : s.ToString(), ":");

            yield return new WaitForSeconds(1.0f);
            item.timeLeft -= 1000;
        }
        // When the Mercenaries timer expires, it clears the stored mercenary count and time and
        // rebuilds the menu items.
        switch (item.action)
        {
            case Action.Mercenaries:
                AETopMenu.self.Info.mercsCount = 0;
                AETopMenu.self.Info.mercsTimeLeft = 0;
                AETopMenu.self.notifyHandler.UpdateItems();
                break;
        }
    }
}
