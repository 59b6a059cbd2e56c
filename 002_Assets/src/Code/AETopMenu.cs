/*
 * Drives the top status bar shared by scenes. One live instance is published through the static
 * self, and the other top-bar widgets read player data through its Info property. SetMode picks
 * which of the back, player info and stamina buttons show. RequestData marks a refresh in flight,
 * adds the player ID to the shared unified request and hands a completion callback to the caller's
 * delegate. That callback refreshes level, gems and notification buttons, hides the loading screen
 * and flips the ready flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Saga;
using Saga.Common;
using System;

public class AETopMenu : MonoBehaviour
{
    public enum Mode
    {
        BackMode,
        StaminaMode,
        BackModeGems 
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no top menu exists in the
    /// scene.
    /// </summary>
    public static AETopMenu self = null;

    public Mode mode;

    public GameObject bt_back;
    public GameObject bt_player_info;
    public GameObject bt_player_stamina;
    public AETopMenuNotifyHandler notifyHandler;

    public static AE.voidEmpty OnLeaveSceneDelegated;

    public RequestStatusBarInfo.RequestStatusBarInfoResult Info
    {
        get
        {
            return AE.PlayerData.StatusBarInfo;
        }
    }


    /// <summary>
    /// IsReady turns true once RequestData's completion callback has run. TrackReady is true only
    /// between the start of RequestData and that callback. Awake resets both.
    /// </summary>
    public static bool IsReady { get; private set; }
    public static bool TrackReady { get; private set; }

    bool showSocial;
    AE.voidVoidEmpty onReceiveData;

    void Awake()
    {
        self = this;
        IsReady = false;
        TrackReady = false;

        gameObject.AddComponent<TutorialBehaviour>();
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        self = null;
        OnLeaveSceneDelegated = null;
    }

    public void ToogleVisibleButtons(bool visible)
    {
        if (visible)
        {
            notifyHandler.gameObject.SetActive(true);
            notifyHandler.UpdateItems();
        }
        else
        {
            notifyHandler.gameObject.SetActive(false);                                           
        }
    }

    /// <summary>
    /// BackMode shows back and stamina, StaminaMode shows player info and stamina, and BackModeGems
    /// shows only back. Any other value leaves the buttons as they are.
    /// </summary>
    public void SetMode(Mode mode)
    {
        switch (mode)
        {
            case Mode.BackMode:
                bt_player_info.SetActive(false);
                bt_back.SetActive(true);
                bt_player_stamina.SetActive(true);
                break;
            case Mode.StaminaMode:
                bt_player_info.SetActive(true);
                bt_back.SetActive(false);
                bt_player_stamina.SetActive(true);
                break;
            case Mode.BackModeGems:
                bt_player_info.SetActive(false);
                bt_back.SetActive(true); 
                bt_player_stamina.SetActive(false);
                break;
        }
    }

    public void UpdateStatusBar()
    {
        AETopMenuLevel.self.UpdateData();
        AETopMenuGems.self.UpdateGems((int)Info.gems);
    }

    /// <summary>
    /// Rebuilds the shared stamina manager from the current level's data. For example, a
    /// sec_per_stamina of 300 gives a StaminaPerSec of 1/300, about 0.0033. Reset runs before the
    /// new max, current value and rate are written.
    /// </summary>
    public static void UpdateStaminaManager(float currentStamina)
    {
        StaminaManager.Instance.Reset();
        StaminaManager.Instance.StaminaMax = AE.PlayerData.StatusBarInfo.GetCurrentLevelData().stamina_max;
        StaminaManager.Instance.Stamina = currentStamina;
        StaminaManager.Instance.StaminaPerSec = 1f / AE.PlayerData.StatusBarInfo.GetCurrentLevelData().sec_per_stamina;
        AETopMenuStamina.self.Refresh();
    }

    public void UpdateStatusBarStamina(float currentStamina)
    {
        UpdateStaminaManager(currentStamina);

        AETopMenuStamina.self.Refresh();
    }

    public void RequestData(AE.voidVoidEmpty onReceiveData)
    {
        long t1 = AE.Utils.Miliseconds;

        TrackReady = true;

        this.onReceiveData = onReceiveData;

        // Notification buttons show only when heading to the Map chamber. In any other case they
        // are hidden now, before the data arrives.
        showSocial = Chamber.GoingToChamberID.Equals("Map");

        if (!showSocial)
        {
            ToogleVisibleButtons(showSocial);
        }

		// if its not inside a dungeon
		if (Chamber.CurrentChamberID==null && !AE.UnifiedRequest.Instance.ContainsRequest(AE.RequestMode.DungeonGoNextFloor))
			AE.UnifiedRequest.Instance.Options &= ~SagaRequest.Options.Async;
		
        // The player ID is added to whatever is pending on the shared unified request. The
        // caller's delegate is expected to send it and invoke the callback once data is in.
        AE.UnifiedRequest.Instance.AppendInputField(AE.InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());

        // The status bar reads AE.PlayerData, so it is refreshed only inside this callback, after
        // the delegate delivers the data.
        this.onReceiveData(() =>
        {
            UpdateStatusBar();

            if (showSocial)
            {
                ToogleVisibleButtons(showSocial);
            }

            LoadingScreen.Instance.Hide();

            IsReady = true;
            TrackReady = false;
        });

        onReceiveData = null;
    }
}
