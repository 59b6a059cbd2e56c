/*
 * Keeps a single persistent loading overlay wrapping an AEPopup. Instance lazily loads the prefab
 * from Resources and parks it at (100,100,100). Awake keeps the first copy across scene loads and
 * destroys duplicates.
 */
using UnityEngine;

public class AELoadingScreenFull : MonoBehaviour
{
    public static AELoadingScreenFull Instance {
        get {
            if (instance == null) {
                instance = Instantiate(Resources.Load<AELoadingScreenFull>("PopUp-FullLoading+Camera")) as AELoadingScreenFull;
                instance.transform.position = Vector3.one * 100;
            }
            return instance;
        }
    }
    static AELoadingScreenFull instance;
    public AEPopup Pop { get; private set; }

    void Awake()
    {
        if (instance == null)
            instance = this;
        if (instance != this) {
            AE.Utils.print("A copy of loading popup found!");
            Destroy(gameObject);
        }
        else
            DontDestroyOnLoad(gameObject);
        Pop = GetComponent<AEPopup>();
        // Starts hidden; Show and Hide forward only when the visibility would actually change.
        Pop.Hide();
    }

    public void Show()
    {
        if (!Pop.Visible)
            Pop.Show(AEPopup.AnimationMode.Fade);
    }

    public void Hide()
    {
        if (Pop.Visible)
            Pop.Hide();
    }
}
