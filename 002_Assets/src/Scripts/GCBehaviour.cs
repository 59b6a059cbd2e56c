using System;
using System.Collections;
using UnityEngine;

// The goblin chest's item in the top menu notifications: it counts down to the chest being ready (the goblin chest
// answer in the player data), then shows the chest as claimable. Reinit starts it again from the latest answer.
public class GCBehaviour : MonoBehaviour
{
    AETopMenuNotifyItemUI item;

    public void Reinit()
    {
        item = GetComponent<AETopMenuNotifyItemUI>();
        StopAllCoroutines();
        if (AE.PlayerData.GoblinChest != null)
            StartCoroutine(coCountdown(AE.PlayerData.GoblinChest.timeLeft));
    }

    IEnumerator coCountdown(long timeLeft)
    {
        item.red.gameObject.SetActive(false);
        while (timeLeft > 0)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(timeLeft);
            item.lb_timer.text = string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
            yield return new WaitForSeconds(1.0f);
            timeLeft -= 1000;
        }
        item.lb_timer.text = string.Empty;
        item.red.AnimateNumber(1);
    }
}
