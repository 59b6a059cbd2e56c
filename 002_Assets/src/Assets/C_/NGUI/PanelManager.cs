/*
 * Every awake manager joins a static list and leaves it when destroyed; lookups search each
 * manager's children, inactive ones included, for a PanelPopUpHelper whose popUpId matches.
 */
using UnityEngine;
using System.Collections.Generic;

// Holds the popup panels (PanelPopUpHelper) below it, shown or found by their popUpId. The first manager is main;
// the static calls look through every manager.
public class PanelManager : MonoBehaviour
{
    private static List<PanelManager> managers = new List<PanelManager>();

    public static PanelManager main
    {
        // main is the earliest woken manager still alive, or null when there is none.
        get { return managers.Count > 0 ? managers[0] : null; }
    }

    void Awake()
    {
        managers.Add(this);
    }

    void OnDestroy()
    {
        managers.Remove(this);
    }

    public PanelPopUpHelper findDialog(string id)
    {
        // The true argument makes inactive children count, so hidden panels can be found and
        // shown; the first match in hierarchy order wins.
        foreach (PanelPopUpHelper dialog in GetComponentsInChildren<PanelPopUpHelper>(true))
        {
            if (dialog.popUpId == id)
            {
                return dialog;
            }
        }
        return null;
    }

    public void showDialog(string id)
    {
        PanelPopUpHelper dialog = findDialog(id);
        if (dialog)
        {
            dialog.showDialog();
        }
        else
        {
            Debug.LogError("Panel " + id + " not found!");
        }
    }

    public static PanelPopUpHelper findAllDialogs(string id)
    {
        foreach (PanelManager manager in managers)
        {
            PanelPopUpHelper dialog = manager.findDialog(id);
            if (dialog)
            {
                return dialog;
            }
        }
        return null;
    }

    public static void showAllDialogs(string id)
    {
        // Iterates a copy, so the loop survives managers being added or removed meanwhile; unlike
        // findAllDialogs it shows the match in every manager, not only the first.
        foreach (PanelManager manager in managers.ToArray())
        {
            PanelPopUpHelper dialog = manager.findDialog(id);
            if (dialog)
            {
                dialog.showDialog();
            }
        }
    }
}
