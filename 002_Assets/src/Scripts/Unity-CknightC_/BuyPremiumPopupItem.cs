/*
 * Fills one shop row from a GemsPack and keeps its countdowns running. SetItem picks one of three
 * layouts. The "gems10" pack becomes a free-gems row driven by a reward-video timer coroutine. An
 * owned DealPack shows daily progress refreshed by a repeating RunTimer. Other packs show a buy
 * panel with an icon chosen by the popup mode. Both timers are cancelled on disable and at the
 * start of each SetItem, so a reused row drops the previous pack's timers.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using AE;
using Saga.Database;

public class BuyPremiumPopupItem : MonoBehaviour 
{
    public TextMeshPro lb_title;
    public TextMeshPro lb_desc;
    public TextMeshPro lb_gems;
    public TextMeshPro lb_cost;
    public tk2dBaseSprite icon;
    public tk2dBaseSprite receiveIcon;
    public BuyPremiumPopUpButton bt_buy;
	public GameObject panel_can_buy;
	public GameObject panel_bought;
	public GameObject panel_reward;
    public AEProgressBar progress;
    public TextMeshPro lb_days;
    public TextMeshPro lb_timer;

	public GameObject panel_free_gems;
    public GameObject bt_watch;
	public TextMeshPro lb_watch_timer;

	/// <summary>
	/// pack is the row's pack; dpack is the same object cast to DealPack. dpack is null for plain
	/// packs, and it is the object RunTimer reads.
	/// </summary>
	GemsPack pack;
	DealPack dpack;

	void OnEnable()
	{
		
	}

	void OnDisable()
	{
		// These stops go by name, which matches the name-based InvokeRepeating and StartCoroutine
		// calls below.
		CancelInvoke ("RunTimer");
		StopCoroutine ("coRewardVideo");
	}

    public void SetItem(GemsPack pack, int index)
    {
        // The buy button forwards this index when it is clicked with SelectOption.
        bt_buy.index = index;

		this.pack = pack;
		dpack = pack as DealPack;

		CancelInvoke ("RunTimer");
		StopCoroutine ("coRewardVideo");

		if (pack != null)
        {
            lb_title.text = LocalLang.findTextWithStringId(pack.TitleId);
            lb_desc.text = LocalLang.findTextWithStringId(pack.DescriptionId);
            lb_gems.text = pack.GemsCount.ToString();
			// Size 9 is the default; the unowned-deal branch drops it to 8 because it appends a
			// day suffix.
			lb_gems.fontSize = 9f;
            lb_cost.text = pack.Cost.ToString("0.00") + " " + pack.Currency;
            icon.SetSprite(pack.Icon);
			// The reward panel is hidden for SKUs containing the infinite-stamina or trap-immune
			// identifiers.
			panel_reward.SetActive (!pack.SKU.Contains (BuyPremiumPopUp.inappInfiniteStamina) && !pack.SKU.Contains (BuyPremiumPopUp.inappTrapImmune));

			if (pack.SKU.Equals ("gems10"))
            {
				panel_free_gems.SetActive (true);

				panel_bought.SetActive (false);
				panel_can_buy.SetActive (false);
				panel_reward.SetActive (false);

				// Unity cannot start a coroutine on an inactive object, so the countdown starts
				// only while the row is active in the hierarchy.
				if (gameObject.activeInHierarchy  )
					StartCoroutine ("coRewardVideo");
                lb_desc.text = Utils.ReplaceStrings(LocalLang.findTextWithStringId(pack.DescriptionId), "<color=blue>" + pack.GemsCount + "</color>");
            
                // The watch button shows only when the video is ready and ads can play now.
                // Otherwise the timer panel, the parent of lb_watch_timer, shows instead.
                var video = PlayerData.RewardingVideoList.Find(obj => obj.type == RewardingVideoType.IAPShopFreeGems);
                bool IsReady = video.IsReady;
                if(IsReady)
                {
                    if (AdsManager.Instance.CanPlayVideoNow)
                    {
                        lb_watch_timer.transform.parent.gameObject.SetActive(false);
                        bt_watch.SetActive(true);
                    }
                    else
                    {
                        lb_watch_timer.transform.parent.gameObject.SetActive(true);
                        bt_watch.SetActive(false);
                    }
                }
                else
                {
                    lb_watch_timer.transform.parent.gameObject.SetActive(true);
                    bt_watch.SetActive(false);
                }

            }
            else
            {
                panel_free_gems.SetActive (false);

                DealPack pack2 = pack as DealPack;
                if ( pack2 != null )
                {
                    
                    panel_can_buy.SetActive(!pack2.own);
                    panel_bought.SetActive (pack2.own);
                    receiveIcon.SetSprite ("a024");
				    
                    if (pack2.own)
                    {
                        // Progress is days elapsed over total days. For example, 3 of 7 days gives
                        // about 0.43 and a days-left value of 4.
                        progress.Progress = (float)pack2.daysPast / (float)pack2.daysTotal;
                        lb_days.text = Utils.ReplaceStrings (LocalLang.findTextWithStringId ("lb_days_left"), pack2.daysTotal-pack2.daysPast );

                        lb_timer.text = Utils.StringTimeFromSeconds ((int)dpack.timeNext);

                        // Refreshes every half second, with the first run after 0.01 s.
                        InvokeRepeating ("RunTimer", 0.01f, 0.5f);
                    }
                    else
                    {
                        // Unowned deals show GemsCount followed by the lowercased lb_day1 text,
                        // the same amount RunTimer pays per completed interval.
                        lb_gems.text = pack.GemsCount.ToString() + " " + LocalLang.findTextWithStringId("lb_day1").ToLower();
                        lb_gems.fontSize = 8f;
                    }
                }
                else
                {
                    panel_can_buy.SetActive (true);
                    panel_bought.SetActive (false);

                    // Modes other than Gems and Keys leave receiveIcon as it was.
                    switch (BuyPremiumPopUp.Instance.mode)
                    {
					case BuyPremiumPopUp.Mode.Gems:
                        receiveIcon.SetSprite("a024");
							break;

					case BuyPremiumPopUp.Mode.Keys:
						receiveIcon.SetSprite ("key_cristal");
							break;
                    }
                }
            }

        
		}
	}

	/// <summary>
	/// Advances an owned deal by the real seconds since lastDatePick. It pays GemsCount for each
	/// interval that runs out, adds the total to the top-menu gems, then refreshes the row or
	/// returns it to the buy state.
	/// </summary>
	void RunTimer()
	{
		if (dpack != null)
		{
			// Ticks are 100 ns, so multiplying by 1e-7 gives seconds. Example: 25 s elapsed,
			// timeNext 10, timeOnce 60. The first pass uses up 10 s, pays one day and resets
			// timeNext to 60. The second pass leaves timeNext at 45.
			float delta = (System.DateTime.Now.Ticks - dpack.lastDatePick.Ticks) * 0.0000001f;
			int reward = 0;
			// Each pass consumes either part of the elapsed time or the whole remaining interval.
			while (delta != 0)
			{
				if (dpack.timeNext > delta)
				{
					dpack.timeNext -= delta;
					delta = 0;
				}
				else
				{
					delta -= dpack.timeNext;
					dpack.timeNext = 0;
				}

				if (dpack.timeNext == 0)
				{
					// When daysPast has reached daysTotal, the deal returns to unowned with
					// daysPast reset to 1.
					if (dpack.daysPast < dpack.daysTotal)
					{
						dpack.daysPast++;
						dpack.timeNext = dpack.timeOnce;
						dpack.lastDatePick = System.DateTime.Now;
						reward += dpack.GemsCount;
					}
					else
					{
						dpack.own = false;
						dpack.daysPast = 1;
					}
				}
			}

		    // Runs even when reward is 0.
		    AETopMenuGems.self.AddGems( reward, true );

			if (dpack.own)
			{
				progress.Progress = (float)dpack.daysPast / (float)dpack.daysTotal;
				lb_days.text = Utils.ReplaceStrings(LocalLang.findTextWithStringId("lb_days_left"), dpack.daysTotal-dpack.daysPast);

				lb_timer.text = Utils.StringTimeFromSeconds((int)dpack.timeNext);
				// Restamps the time so the next tick counts only the seconds since this one.
				dpack.lastDatePick = System.DateTime.Now;
			}
			else
			{
				// The deal has ended: the buy panel shows again and the repeating timer stops.
				panel_can_buy.SetActive(!dpack.own);
				panel_bought.SetActive (dpack.own);

				CancelInvoke ("RunTimer");
			}
		}
	}

    /// <summary>
    /// Updates the countdown every 0.25 s from the video's remaining milliseconds, truncated to
    /// whole seconds (90500 ms gives 90 s). The body runs at least once. When the countdown ends,
    /// the watch button shows if ads can play; otherwise the label reads unavailable.
    /// </summary>
    IEnumerator coRewardVideo()
    {
        var video = PlayerData.RewardingVideoList.Find(obj => obj.type == RewardingVideoType.IAPShopFreeGems);
        long timer;
        do
        {
            timer = video.GetTimeLeft();
            lb_watch_timer.text = Utils.StringTimeFromSeconds((int)((double)timer * 0.001));
            yield return new WaitForSeconds(0.25f);
        } while (timer > 0);
        if (AdsManager.Instance.CanPlayVideoNow)
        {
            lb_watch_timer.transform.parent.gameObject.SetActive(false);
            bt_watch.SetActive(true);
        }
        else
        {
            lb_watch_timer.text = LocalLang.findTextWithStringId("lb_unavailable");
        }
    }
}
