/*
 * Extends the pop-up panel so that, after the base open handling, it can log a screen view to
 * Google Analytics. The view is logged under overridePopupName when that is set, otherwise under
 * popUpId.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using AE;
using Button = UnityEngine.UI.Button;

public class PanelDialog : PanelPopUpHelper
{
    [HideInInspector]
    public List<Button> buttons;
    public bool willSendAnalitic;
    public bool canAutoClose = true;
    public string overridePopupName = string.Empty;

    public override void OnOpenned()
    {
        base.OnOpenned();

        if (willSendAnalitic)
        {
            GoogleAnaliticsComponent.Instance.LogScreen(string.IsNullOrEmpty(overridePopupName) ? popUpId : overridePopupName);
        }

    }
}
