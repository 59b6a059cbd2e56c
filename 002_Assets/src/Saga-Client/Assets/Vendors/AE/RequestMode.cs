global using RequestMode = AE.RequestMode;

namespace AE
{
/// <summary>
/// What a UnifiedRequest asks the server for: its "mode" field carries these values (comma-separated numbers), and
/// the server answers a mode that returns data under the same number in DBOutput (StatusBarInfo = 1 -> DBOutput "1").
/// The other modes (saves and actions) are only acknowledged.
/// </summary>
public enum RequestMode
{
	StatusBarInfo = 1,
	MapInfo = 2,
	PlayerInventory = 3,
	PlayerParty = 4,
	TavernUpdateParty = 5,
	ToogleItemsEquiped = 6,
	EnterQuest = 7,
	Explore = 8,
	UpdateQuest = 9,
	PvE = 10,
	ClaimRewards = 11,
	LeaveQuest = 12,
	CompleteQuest = 13,
	NotifyBattleFinished = 14,
	BlacksmithCraft = 17,
	UseItems = 18,
	SellItems = 19,
	PlayerUnits = 20,
	TempleItems = 22,
	TempleUpdateUnits = 23,
	VaultItems = 24,
	VaultAddSlots = 25,
	VaultUpdate = 26,
	BreakItems = 28,
	ShopItems = 29,
	ShopSave = 30,
	TrainingItems = 31,
	TrainingSaveUnitsLevelUp = 32,
	Mercenaries = 33,
	MercenariesSave = 34,
	LeaveDungeonSuccess = 35,
	LeaveDungeonFailure = 36,
	DungeonGoNextFloor = 37,
	RefillStamina = 38,
	GemPacks = 39,
	GemPackValidate = 40,
	Teleport = 41,
	ReviveUnits = 46,
	ClaimKeyRewards = 48,
	QuestOnTerminatedBattle = 51,
	PlayerBossToDefault = 52,
	UserPrefsSync = 53,
	Logout = 54,
	MapChapters = 56,
	ChapterQuests = 57,
	ClaimLevelUpRewards = 62,
	GetRanking = 65,
	UpdateRank = 66,
	Tournament = 67,
	TournamentPlayers = 68,
	GetStamina = 70,
	GoblinChest = 71,
	RewardVideoTimers = 73,
	GetUnicorn = 74,
}
}
