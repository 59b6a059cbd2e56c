/*
 * Routes each settings button's action (ButtonClick) to a panel switch, a local flag toggle or a
 * server request. Show should come first: it syncs the off icons with R.Music and R.Sfx and closes
 * the credits and debug panels, so the popup opens on its main view. Server changes go through
 * SendPlayerChange, which queues a status bar request with the player's id and one extra field on
 * UnifiedRequest, and runs the follow-up only in the answer's callback.
 */
using System;
using AE;
using UnityEngine;

// The settings popup of the fast menu: music and sound effects on or off (kept in R.Music / R.Sfx), credits, the
// privacy policy, deleting the player, and the debug actions that the server supports (keys, reset, player as default).
public class SettingsPopUp : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and set to null whenever an instance is destroyed.
    /// </summary>
    public static SettingsPopUp self;

    public GameObject panel_credits;
    public GameObject panel_debug;
    public GameObject music_off;
    public GameObject sfx_off;
    public string policyUrl;

    /// <summary>
    /// The AEPopup on the same object, taken in Awake; Show and Dismiss open and close it.
    /// </summary>
    private AEPopup pop;

    void Awake()
    {
        self = this;
        pop = GetComponent<AEPopup>();
    }

    void OnDestroy()
    {
        self = null;
    }

    public void Show()
    {
        Refresh();
        panel_credits.SetActive(false);
        panel_debug.SetActive(false);
        pop.Show();
    }

    void Refresh()
    {
        music_off.SetActive(!R.Music);
        sfx_off.SetActive(!R.Sfx);
    }

    public void ButtonClick(SettingsPopUpButton.Action action)
    {
        switch (action)
        {
            case SettingsPopUpButton.Action.Dismiss:
                pop.Hide();
                break;
            case SettingsPopUpButton.Action.ShowCredits:
                panel_credits.SetActive(true);
                break;
            case SettingsPopUpButton.Action.ShowDebugView:
                // Outside a debug build the panel stays hidden, so its debug buttons can't be
                // reached.
                panel_debug.SetActive(Debug.isDebugBuild);
                break;
            case SettingsPopUpButton.Action.HideDebugView:
                panel_debug.SetActive(false);
                break;
            case SettingsPopUpButton.Action.ToogleMusic:
                R.Music = !R.Music;
                // PauseMusic gets the inverse of the new flag: turning music off (R.Music false)
                // pauses it.
                AESoundManager.Instance.PauseMusic(!R.Music);
                Refresh();
                break;
            case SettingsPopUpButton.Action.ToogleSFX:
                R.Sfx = !R.Sfx;
                Refresh();
                break;
            case SettingsPopUpButton.Action.Policy:
                Application.OpenURL(policyUrl);
                break;
            case SettingsPopUpButton.Action.DeletePlayer:
            case SettingsPopUpButton.Action.DEBUG_delete_player:
            case SettingsPopUpButton.Action.DEBUG_resetPlayer:
                // Only after the server answers is the local player cleared, every preference
                // removed and saved at once, and the first scene of the build loaded.
                SendPlayerChange(InputParam.PlayerReset, true, () => {
                    PlayerInfo.sharedInstance.Clear();
                    UserPrefs.rewind(true);
                    Application.LoadLevel(0);
                });
                break;
            case SettingsPopUpButton.Action.DEBUG_addKBronze:
                // Each key action adds one key of its kind on the server, then has the top menu
                // update its status bar.
                SendPlayerChange(InputParam.AddKeyBronze, 1, AETopMenu.self.UpdateStatusBar);
                break;
            case SettingsPopUpButton.Action.DEBUG_addKSilver:
                SendPlayerChange(InputParam.AddKeySilver, 1, AETopMenu.self.UpdateStatusBar);
                break;
            case SettingsPopUpButton.Action.DEBUG_addKGold:
                SendPlayerChange(InputParam.AddKeyGold, 1, AETopMenu.self.UpdateStatusBar);
                break;
            case SettingsPopUpButton.Action.DEBUG_addKDiamond:
                SendPlayerChange(InputParam.AddKeyDiamond, 1, AETopMenu.self.UpdateStatusBar);
                break;
            case SettingsPopUpButton.Action.DEBUG_player_to_default:
                UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
                UnifiedRequest.Instance.AppendRequest(RequestMode.PlayerBossToDefault);
                UnifiedRequest.Instance.Send((DBOutput data) => Application.LoadLevel(0));
                break;
            case SettingsPopUpButton.Action.DEBUG_unlockAll:
                // Marks every achievement index except None as unlocked through
                // AchievementsManager.
                foreach (AchievementIndex index in Enum.GetValues(typeof(AchievementIndex)))
                    if (index != AchievementIndex.None)
                        AchievementsManager.Instance.MarkAsUnlocked(index);
                break;
            default:
                // Any action without a case here only logs a warning.
                Debug.LogWarning("Settings: " + action + " is not served in this build");
                break;
        }
    }

    // one status bar request carrying the change, then what follows it
    void SendPlayerChange(InputParam param, object value, Action onDone)
    {
        // The value goes out as object: true for a reset, 1 for a key.
        UnifiedRequest.Instance.AppendRequest(RequestMode.StatusBarInfo);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.AppendInputField(param, value);
        UnifiedRequest.Instance.Send((DBOutput data) => onDone());
    }
}
