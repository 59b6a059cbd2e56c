global using InputParam = AE.InputParam;

namespace AE
{
/// <summary>
/// The input fields of a UnifiedRequest (DBInput's indexer sets the matching field). Requests is the mode list itself.
/// PlayerId, QuestId and NotifyBattle are the older spellings of PlayerID, QuestID and NotifyBattleData.
/// </summary>
public enum InputParam
{
	Requests,
	PlayerID,
	UserGoogleID,
	QuestID,
	EncounterID,
	CraftItemID,
	EncountersStatus,
	NotifyBattleData,
	GiveUnit,
	SquadSlots,
	TempleUnits,
	TempleServices,
	SpentCoins,
	SpentGems,
	VaultPItems,
	VaultVItems,
	SellItems,
	BuyItems,
	BuyPackItems,
	PlayerEffects,
	TrainingData,
	BuyUnits,
	BreakItems,
	EquipedItems,
	UnequipedItems,
	LootItems,
	TargetPlayerID,
	PurchaseField1,
	PurchaseField2,
	PurchaseField3,
	PlayerName,
	PlayerPassword,
	PlayerMail,
	PlayerReset,
	PlayerBindID,
	LangInput,
	ChestKeyType,
	AddKeyBronze,
	AddKeySilver,
	AddKeyGold,
	AddKeyDiamond,
	ChapterID,
	DeviceUserPrefs,
	CountryCode,
	Offset,
	Max,
	DeviceID,
	Join,
	TournamentID,
	GoblinChestClaim,
	RewardingVideoParam,
	LoginOrRegister,

	PlayerId = PlayerID,
	QuestId = QuestID,
	NotifyBattle = NotifyBattleData,
}
}
