/*
 * Turns a UI Button into a dialog answer. Each click plays the menu sound and finds the nearest
 * PanelPopUpHelper on this object or its parents. It then optionally hides that helper and reports
 * the configured DialogResult to it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PanelButton : MonoBehaviour
{
    public DialogResult result = DialogResult.Ok;
    public bool close = true;

    void Awake()
    {
        var button = GetComponent<Button>(); 
        button.onClick.AddListener(() =>
        {
            handleButton(button);
        });
    }

    private void handleButton(Button button)
    {
        SoundManager.sharedManager.sfx.playSound(SoundLayers.UserInterface, "menu_click_1", 1.0f);
        var dialog = GetComponentInParent<PanelPopUpHelper>();
        if (dialog)
        {
            if (close)
            {
                // The result callback runs after hideDialog, not before.
                dialog.hideDialog();
            }
            dialog.callPanelOnResult(result);

        }else{
            Debug.LogError("Panel in parents not found!");
        }
        
    }
}
