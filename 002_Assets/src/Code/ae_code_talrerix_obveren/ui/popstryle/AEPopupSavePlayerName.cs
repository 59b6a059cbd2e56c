using AE;
using UnityEngine;

// The popup where the player names (or renames) the hero: the tutorial and the profile show it and listen to OnNameSaved.
public class AEPopupSavePlayerName : MonoBehaviour
{
    public static AEPopupSavePlayerName self;

    public UnityEngine.UI.InputField input_name;
    public GameObject bt_save_glow;
    public AEPopup pop;

    public event voidEmpty OnNameSaved;

    void Awake()
    {
        self = this;
        if (pop == null)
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
}
