/*
 * Holds the scene name strings used to refer to scenes by name. The const entries are compile-time
 * constants, and Mercenaries maps to "ShopUnits" rather than to its own name. The last four are
 * static fields instead, so they can be reassigned at runtime and cannot be used as switch case
 * labels.
 */
using UnityEngine;

public static class SceneIDs {
	 
	public const string Achievements = "Achievements";
	public const string Adventures = "Adventures";
	public const string Auction = "Auction";
    public const string Blacksmith = "Blacksmith";
	public const string City = "City";
	public const string Dungeon = "Dungeon";
	public const string EventLog = "EventLog";
	public const string Heroes = "Heroes";
    public const string Guilds = "Guilds";
	public const string Inventory = "Inventory";
	public const string LiveEvents = "LiveEvents";
	public const string Lore = "Lore";
	public const string Lottery = "Lottery";
	public const string Map = "Map";
	public const string PlayerInfo = "PlayerInfo";
	public const string Shop = "Shop";
    public const string Mercenaries = "ShopUnits";
	public const string Squad = "Squad";
	public const string Tavern = "Tavern";
	public const string Temple = "Temple";
	public const string Training = "Training";
	public const string UnitInfo = "UnitInfo";
	public const string Vault = "Vault";
    public const string Tournament = "Tournament";
    public const string Battle = "Battle";

    public static string Intro = "scene_intro";
    public static string Login = "Login";
    public static string PVE = "scene_pve";
    public static string Cutscene ="scene_cutscene";

}
