/*
 * A settings popup button that forwards its configured action to SettingsPopUp.self when clicked.
 * It also registers itself in a static list so it can be found by action.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsPopUpButton : AE.Button
{
    public enum Action
    {
        Dismiss,
        ShowCredits,
        ShowDebugView,
		HideDebugView,
        DEBUG_fullStamina,
        DEBUG_addGold,
        DEBUG_addGems,
        DEBUG_resetPlayer,
        ToogleMusic,
        ToogleSFX,
		DEBUG_addKBronze,
		DEBUG_addKSilver,
		DEBUG_addKGold,
		DEBUG_addKDiamond,
        DEBUG_createItem,
        DEBUG_unlockAll,
        DEBUG_lockAll,
        DEBUG_player_to_default,
        
        DEBUG_enter_quest,
        DEBUG_enter_quest_as_dungeon,
        DEBUG_enter_quest_enc,
        DEBUG_get_region,
        DEBUG_get_unit_levels,
        DEBUG_save_unit_levels,
        DEBUG_unlock_last_chapter,
        DEBUG_enlarge_map,
        DEBUG_get_units_tier,
        DEBUG_delete_player,
        DEBUG_mers_reroll,
        DEBUG_login_player,
        
        DeletePlayer,
        Policy
    }

    public Action action;

    /// <summary>
    /// Holds every live button: each is added in Awake and removed in OnDestroy. FindByAction
    /// returns the first match, or null when none is registered. The list is static, so it persists
    /// across scene loads.
    /// </summary>
    static List<SettingsPopUpButton> bts = new List<SettingsPopUpButton>();
    public static SettingsPopUpButton FindByAction(Action action) { return bts.Find(obj => obj.action == action); }

    protected override void Awake()
    {
        base.Awake();
        bts.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        bts.Remove(this);
    }

    protected override void OnClick()
    {
        base.OnClick();

        SettingsPopUp.self.ButtonClick(action);
    }
}
