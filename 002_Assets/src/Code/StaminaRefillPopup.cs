/*
 * Runs the stamina refill popup. Show fills price, description and free-restore count from the
 * status bar info, sets up the buttons through StaminaRefillPopupButton's static slots, and starts
 * a coroutine that counts down until a free rewarded video is available. Clicks come back through
 * ButtonClick, which closes the popup, pays gems or plays an ad. Both the paid and the free path
 * go through Refill, which sends a RefillStamina request and pushes the returned stamina into the
 * top menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Saga.Common;

public class StaminaRefillPopup : MonoBehaviour
{
    public TMPro.TextMeshPro desc;
    public TMPro.TextMeshPro price;
    public Color tc;
    public TMPro.TextMeshPro lb_timer;
    public TMPro.TextMeshPro lb_free_stamina;
    public GameObject panel_restore;
    public GameObject panel_restore_free;

    public static StaminaRefillPopup self;
    /// <summary>
    /// Looked up by ID in Start. Show and ButtonClick both use it.
    /// </summary>
    AEPopup pop;
    AE.voidEmpty onDidHide;

    /// <summary>
    /// The rewarded video entry for stamina restore, found in Show. It is read by ButtonClick's
    /// free path and by coRewardVideo.
    /// </summary>
    RewardingVideoItem rew;

	// Use this for initialization
	void Awake ()
    {
        self = this;
	}
	// Use this for initialization
	void Start ()
    {
        pop = AEPopup.GetPopUpByID("stamina_refill");
	}

    void OnDisable()
    {
        StopCoroutine("coRewardVideo");
    }

    void OnDestroy()
    {
        self = null;
    }

    public void ButtonClick(StaminaRefillPopupButton.Action action)
    { 
        switch (action)
        {
            case StaminaRefillPopupButton.Action.Dismiss:
                pop.Hide();
                break;
            case StaminaRefillPopupButton.Action.DismissRestore:
                // The gem check is done locally. With too few gems, the no-funds popup opens in
                // gems mode and this popup closes without sending any request.
                if (AETopMenuGems.self.Gems < AETopMenu.self.Info.refillStaminaCost)
                {
                    AENoFunds.self.Show(AENoFunds.Mode.Gems);
                    pop.Hide();
                }
                else
                {
                    Refill(false);
                    pop.Hide();
                }
                break;
            case StaminaRefillPopupButton.Action.DismissRestoreFree:
                if (rew.IsReady && AdsManager.Instance.CanPlayVideoNow)
                {
                    // Nothing happens when the video isn't ready or can't play now. On success,
                    // the reward video parameter and timers are added to the pending unified
                    // request before Refill appends RefillStamina and sends, so they all go out
                    // together. The popup hides whether or not the ad succeeded.
                    AdsManager.Instance.ShowAd((bool success) =>
                            {
                                if (success)
                                {
                                    AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.RewardingVideoParam, RewardingVideoType.RestoreStamina);
                                    AE.PlayerData.AppendRequestRewardVideoTimers();
                                }

                                if (success) Refill(true);
                                pop.Hide();
                            },
                            RewardingVideoType.RestoreStamina);
                }
                break;
        }
    }

    public void Show()
    {
        rew = AE.PlayerData.RewardingVideoList.Find(obj => obj.type == RewardingVideoType.RestoreStamina);

        lb_free_stamina.text = AE.PlayerData.StatusBarInfo.freeStaminaRestore.ToString();

        // The localized text receives three values in order: the highlight color as hex, the
        // amount 1, and the refill time per stamina in seconds.
        desc.text = AE.Utils.ReplaceStrings(LocalLang.findTextWithStringId("stamina_refill_desc"), new object[] { AE.Utils.ColorToHex(tc), 1, AETopMenu.self.Info.refill1StaminaInSeconds });
        desc.ForceMeshUpdate();

        price.text = AETopMenu.self.Info.refillStaminaCost.ToString();


        // At full stamina the paid restore is disabled and the dismiss label reads close. Below
        // full, the dismiss label reads wait.
        if(StaminaManager.Instance.Stamina == StaminaManager.Instance.StaminaMax)
        {   
            StaminaRefillPopupButton.bt_dismiss.label.text = LocalLang.findTextWithStringId("stamina_refill_close");
            StaminaRefillPopupButton.bt_restore.Active = false;
        }
        else
        {
            StaminaRefillPopupButton.bt_dismiss.label.text = LocalLang.findTextWithStringId("stamina_refill_wait");
            StaminaRefillPopupButton.bt_restore.Active = true;
        }

        pop.Show();

        // Free restore starts disabled, and only coRewardVideo can enable it.
        StaminaRefillPopupButton.bt_restore_free.Active = false;
        StartCoroutine("coRewardVideo");
    }

    void Refill(bool free)
    {
        // In the Adventures chamber, quest progress is updated before the request is sent.
        if(Chamber.CurrentChamberID.Equals("Adventures"))
        {
            SceneAdventures.self.UpdateQuestProgress(true);
        }

        AE.UnifiedRequest.Instance.AppendRequest(AE.RequestMode.RefillStamina);
        AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        
        // Gems are deducted locally only when the server reports a refill and the refill was paid.
        // The stamina shown is updated from the response in every case.
        AE.UnifiedRequest.Instance.Send((AE.DBOutput data) => 
            {
                if (data.RefillStamina.StaminaRefilled)
                {
                    AESoundManager.Instance.PlaySFX("stamina_increase");

                    if (!free)
                    {
                        AETopMenuGems.self.UpdateGems(AETopMenuGems.self.Gems - AETopMenu.self.Info.refillStaminaCost, true);
                    }

                    GoogleAnaliticsComponent.Instance.LogEvent(GoogleAnaliticsComponent.EventCategories.currency_gems.ToString(), "spent", "service_stamina", free ? 0 : AETopMenu.self.Info.refillStaminaCost);
                    
                    if(!free)
                        GA.FirstPurchaseForGemsAndAfterGemsPurchase(GoogleAnaliticsComponent.EventCategories.service_stamina.ToString(), AETopMenu.self.Info.refillStaminaCost);
                }

                AETopMenu.self.UpdateStatusBarStamina(data.RefillStamina.StaminaCurrent);
            });
    }

    IEnumerator coRewardVideo()
    {
        if (AdsManager.Instance.IsInitialized)
        {
            long time;
            do
            {
                // Time left is in milliseconds, so 90500 shows as 90 seconds through time * 0.001,
                // and zero shows as ready. Polling every 0.25 s stops once it reaches zero.
                time = rew.GetTimeLeft();
                lb_timer.text = (time == 0) ? LocalLang.findTextWithStringId("lb_ready") : AE.Utils.StringTimeFromSeconds((int)(time * 0.001));
                yield return new WaitForSeconds(0.25f);
            }
            while (time > 0);

            // Once the video is ready, the free button is enabled only if a video can play now and
            // stamina is below max.
            if (AdsManager.Instance.CanPlayVideoNow)
            {
                if (StaminaManager.Instance.Stamina < StaminaManager.Instance.StaminaMax)
                {
                    StaminaRefillPopupButton.bt_restore_free.Active = true;
                }

                lb_timer.text = LocalLang.findTextWithStringId("txt_id_free");
            }
            else
            {
                lb_timer.text = LocalLang.findTextWithStringId("lb_unavailable");
            }
        }
    }
}
