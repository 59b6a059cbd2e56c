/// <summary>
/// The preferences the game keeps for the player on the device (UserPrefs); each is kept under its own name.
/// </summary>
public enum UserPrefsKey
{
	// tutorial and login
	key_tutorial_step,
	key_login_mode,
	key_login_email,
	key_player_as_default,

	// sound
	key_music,
	key_sfx,

	// map
	key_last_chapter_zoomed,
	key_last_chapter_zoomed_pos,
	key_map_scrollcam_last_pos,
	key_last_finished_quest_id,
	key_last_finished_quest_id_chains,
	key_disable_last_chapter_popup,

	// quests and dungeons
	key_started_quest_id,
	key_started_quest_is_dungeon,
	key_last_started_encounter_id,
	key_last_did_receieve_key_for_quest,
	key_dungeon_timer_start_time,
	key_dungeon_timer_ended,
	key_dungeon_teleported_id,
	key_dungeon_teleported_tid,
	key_dungeon_teleported_floor,
	key_dungeon_teleported_floor_count,
	key_adv_quest_complete_not_clear_pop,

	// tooltips already shown
	key_tooltip_trap,
	key_tooltip_teleport,
	key_tooltip_tavern_dnd,
	key_tooltip_sellbreak,
	key_tooltip_equip,
	key_tooltip_dungeon,
	key_tooltip_adv_uinfo,
	key_tooltip_adv_tavern,

	// purchases
	key_gems_purchase_count,
	key_did_purchase_gems_this_level,
	key_first_purchase_for_gems_after_buy_gems,

	// blacksmith
	key_bs_anim_did_full_time,
	key_bs_tut_passed,

	// ranking
	key_rank,
}
