using AE;
using UnityEngine;

// The popup where the player names (or renames) the hero: the name is sent with the status bar request and kept in
// PlayerInfo; OnNameSaved tells the tutorial and the profile.
public class AEPopupSavePlayerName : MonoBehaviour
{
    public static AEPopupSavePlayerName self;

    public UnityEngine.UI.InputField input_name;
    public AEPopupSavePlayerNameButton bt_save;
    public GameObject bt_save_glow;
    public AEPopup pop { get; private set; }

    public event voidEmpty OnNameSaved;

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
        pop.Show();
    }

    // the save button
    public void SaveName()
    {
        string name = input_name.text.Trim();
        // A name that is empty after trimming sends nothing and leaves the popup open.
        if (name.Length == 0)
            return;

        UnifiedRequest.Instance.AppendRequest(RequestMode.StatusBarInfo);
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerID, PlayerInfo.sharedInstance.playerId.ToString());
        UnifiedRequest.Instance.AppendInputField(InputParam.PlayerName, name);
        // The name is kept locally and the popup hidden only when the server's answer comes back.
        UnifiedRequest.Instance.Send((DBOutput data) => {
            PlayerInfo.sharedInstance.userName = name;
            PlayerInfo.sharedInstance.Save();
            pop.Hide();
            if (OnNameSaved != null)
                OnNameSaved();
        });
    }
}
