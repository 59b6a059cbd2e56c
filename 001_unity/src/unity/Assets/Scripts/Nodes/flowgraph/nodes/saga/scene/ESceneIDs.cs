using System;

// The scene a scene node goes to, chosen in the graph: each name is a field of SceneIDs, which holds the scene's id.
[Serializable]
public enum ESceneIDs
{
	Achievements,
	Adventures,
	Auction,
	Blacksmith,
	City,
	Dungeon,
	EventLog,
	Heroes,
	Guilds,
	Inventory,
	LiveEvents,
	Lore,
	Lottery,
	Map,
	PlayerInfo,
	Shop,
	Mercenaries,
	Squad,
	Tavern,
	Temple,
	Training,
	UnitInfo,
	Vault,
	Tournament,
	Battle,
	Intro,
	Login,
	PVE,
	Cutscene
}
