using UnityEngine;

public enum DialogResult
{
    None,
    Ok
}

// A uGUI popup panel: shown by PanelManager under its popUpId, it fades its CanvasGroup in and, once hidden, out and
// off; its buttons (PanelButton) report their DialogResult through OnPanelResult.
[RequireComponent(typeof(CanvasGroup))]
public class PanelPopUpHelper : MonoBehaviour
{
    public delegate void PanelResultHandler(DialogResult result);

    public string popUpId;
    public float fadeTime = 0.25f;

    public event PanelResultHandler OnPanelResult;

    private bool visible;

    private CanvasGroup group
    {
        get { return GetComponent<CanvasGroup>(); }
    }

    public void showDialog()
    {
        visible = true;
        if (!gameObject.activeSelf)
        {
            group.alpha = 0;
            gameObject.SetActive(true);
        }
        group.interactable = true;
        group.blocksRaycasts = true;
        OnOpenned();
    }

    public void hideDialog()
    {
        visible = false;
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    public void callPanelOnResult(DialogResult result)
    {
        if (OnPanelResult != null)
        {
            OnPanelResult(result);
        }
    }

    // the panel was just opened: it goes in front of its sibling panels
    public virtual void OnOpenned()
    {
        transform.SetAsLastSibling();
    }

    public virtual void Update()
    {
        float target = visible ? 1 : 0;
        group.alpha = fadeTime > 0 ? Mathf.MoveTowards(group.alpha, target, Time.unscaledDeltaTime / fadeTime) : target;
        if (!visible && group.alpha == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
