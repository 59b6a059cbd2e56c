/*
 * Defines the serializable records exchanged with the game's server-side code, plus two request
 * classes that send their own parameters. DBInput gathers every parameter for a call: its
 * constructor fills an id, build and device details and empty lists, and callers then assign
 * values through the InputParam indexer, where repeated Requests values accumulate into a
 * comma-separated mode list. DBOutput holds one property per result kind, each keyed by a numeric
 * Db name, and the nested Result and Data types describe individual payloads.
 * RequestDungeonPopupInfo and RequestExploreDungeonQuest follow the same path: New stores the ids,
 * attaches callbacks and calls start; send packs the ids into a JSONClass for RunJavaCode; receive
 * deserializes the reply into Result. Every record carries a TypeConverter attribute that names
 * its own type, or its list and element types, so the JSON converter knows what to build.
 */
using AE;
using Saga.Common;
using Saga.Database;
using Saga.Database.Entities;
using Saga.Security;
using SimpleJSON;
using UnityEngine;
using UnityEngine.CrashLog;

namespace AE
{
/// <summary>
/// The converter's generic argument is this class itself, and each record below repeats the pattern
/// with its own type.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<DBInput>))]
public class DBInput : DbBase
{
	/// <summary>
	/// Each instance gets a fresh Guid string as id, so two inputs never share one;
	/// PlayerInfo.sharedInstance must already exist here, because BuildVersion is read from it.
	/// </summary>
	public DBInput()
	{
		id = System.Guid.NewGuid().ToString();
		player_id = null;
		quest_id = null;
		craft_id = null;

		// The lists start empty rather than null. battleData, langIn and the string, int and bool
		// fields not set here keep their defaults (null, 0, false).
		qInfo = new EncUpdatedStatusList();
		squadSlots = new UnitRefList();
		templeUnits = new NotifyBattleUnitDataList();
		playerItems = new ItemIDCountList();
		vaultItems = new ItemIDCountList();
		sellItems = new ItemIDCountList();
		shopItems = new ItemIDCountList();
		shopPackItems = new ItemIDCountList();
		playerEffects = new PersistentActionList();
		trainingData = new TrainingOutDataList();
		buyUnits = new ItemIDCountList();
		breakItems = new ItemIDCountList();
		equipedItems = new InventoryToogleEquipedItemsList();
		unequipedItems = new InventoryToogleEquipedItemsList();
		lootItems = new InventoryItemInfoList();
		
		p_name = null;
		p_pass = null;
		p_mail = null;
		p_reset = false;
		// Version, debug flag, platform name and device identifier are captured once, at
		// construction time.
		version = PlayerInfo.sharedInstance.BuildVersion;
		debug = Debug.isDebugBuild;
		os = Application.platform.ToString();
		// The device id can be replaced later through InputParam.DeviceID.
		device_id = SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// This indexer is for writing only: the getter returns null for every key, so read values back
	/// through the properties. Keys that match no case are ignored without error. The `as` casts
	/// leave a field null when the value has another type. The (int) and (bool) unboxing casts
	/// throw InvalidCastException for a wrongly typed value and NullReferenceException for null.
	/// </summary>
	public object this[InputParam key]
	{
		set {
			switch(key)
			{
			// Requests accumulates rather than replaces: the first value becomes modes, and each
			// later value is appended after a comma. For example, setting "3" and then "20" gives
			// "3,20", which ModesAsString later splits apart again.
			case InputParam.Requests: modes += (modes == null) ? value as string : "," + (value as string); break;
			case InputParam.PlayerID: player_id = value as string; break;
			case InputParam.UserGoogleID: google_user_id = value as string; break;
			case InputParam.QuestID: quest_id = value as string; break;
			case InputParam.EncounterID: encounter_id = value as string; break;
			case InputParam.CraftItemID: craft_id = value as string; break;
			case InputParam.EncountersStatus : qInfo = value as EncUpdatedStatusList; break;
			case InputParam.NotifyBattleData : battleData = value as NotifyBattleData; break;
			case InputParam.GiveUnit: giveUnit = (bool)value; break;
			case InputParam.SquadSlots : squadSlots = value as UnitRefList; break;
			case InputParam.TempleUnits : templeUnits = value as NotifyBattleUnitDataList; break;
			case InputParam.TempleServices : templeServices = value as string; break;
			case InputParam.SpentCoins : spentCoins = (int)value; break;
			case InputParam.SpentGems : spentGems = (int)value; break;
			case InputParam.VaultPItems : playerItems = value as ItemIDCountList; break;
			case InputParam.VaultVItems : vaultItems = value as ItemIDCountList; break;
			case InputParam.SellItems: sellItems = value as ItemIDCountList; break;
			case InputParam.BuyItems: shopItems = value as ItemIDCountList; break;
			case InputParam.BuyPackItems: shopPackItems = value as ItemIDCountList; break;
			case InputParam.PlayerEffects: playerEffects = value as PersistentActionList; break;
			case InputParam.TrainingData: trainingData = value as TrainingOutDataList; break;
			case InputParam.BuyUnits: buyUnits = value as ItemIDCountList; break;
			case InputParam.BreakItems: breakItems = value as ItemIDCountList; break;
			case InputParam.EquipedItems: equipedItems = value as InventoryToogleEquipedItemsList; break;
			case InputParam.UnequipedItems: unequipedItems = value as InventoryToogleEquipedItemsList; break;
			case InputParam.LootItems: lootItems = value as InventoryItemInfoList; break;
			case InputParam.TargetPlayerID: target_player_id = value as string; break;
			case InputParam.PurchaseField1 : purchase_f0 = value as string; break;
			case InputParam.PurchaseField2: purchase_f1 = value as string; break;
			case InputParam.PurchaseField3: purchase_f2 = value as string; break;
			case InputParam.PlayerName: p_name = value as string; break;
			case InputParam.PlayerPassword: p_pass = value as string; break;
			case InputParam.PlayerMail: p_mail = value as string; break;
			case InputParam.PlayerReset: p_reset = (bool)value; break;
			case InputParam.PlayerBindID: p_bind_id = value as string; break;
			case InputParam.LangInput: langIn = value as LangInput;break;

			case InputParam.ChestKeyType: chestKeyType = (int)value;break;
			case InputParam.AddKeyBronze: addKeyBronze = (int)value;break;
			case InputParam.AddKeySilver: addKeySilver = (int)value;break;
			case InputParam.AddKeyGold: addKeyGold = (int)value;break;
			case InputParam.AddKeyDiamond: addKeyDiamond = (int)value;break;
			// ChapterID uses a direct (string) cast, so a non-string value throws here instead of
			// becoming null as the other string keys do.
			case InputParam.ChapterID: chapterID = (string)value;break;
			case InputParam.DeviceUserPrefs: deviceUserPrefs = value as string;break;
			case InputParam.CountryCode: countryCode =  value as string;break;
			case InputParam.Offset : offset = (int)value;break;
			case InputParam.Max : max = (int)value;break;
			case InputParam.DeviceID : device_id = value as string;break;
			case InputParam.Join: join = (bool)value;break;
			case InputParam.TournamentID : tournamentID = value as string;break;
			case InputParam.GoblinChestClaim: goblinChestClaim = (bool)value;break;
			case InputParam.RewardingVideoParam : rewardingVideoParam = (int)value;break;
			case InputParam.LoginOrRegister : loginOrRegister = (bool)value;break;
			}
		}
		// Always null, whatever the key.
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Each Db attribute gives the short key that the property is serialized under; modes travels
	/// as "mode".
	/// </summary>
	[Db("mode")]
	public string modes { get; set; }

	[Db("id")]
	public string id { get; set; }

	[Db("ver")]
	public string version { get; set; }

	[Db("debug")]
	public bool debug { get; set; }

	[Db("os")]
	public string os { get; set; }

	[Db("pid")]
	public string player_id { get; set; }

	[Db("did")]
	public string device_id { get; set; }

	[Db("ugid")]
	public string google_user_id { get; set; }

	[Db("qid")]
	public string quest_id { get; set; }

	[Db("dqid")]
	public string encounter_id { get; set; }

	[Db("ciid")]
	public string craft_id { get; set; }
	
	[Db("qInfo")]
	public EncUpdatedStatusList qInfo { get; set; }
	
	[Db("notifyBattle")]
	public NotifyBattleData battleData { get; set; }
	
	[Db("uslots")]
	public UnitRefList squadSlots { get; set; }
	
	[Db("tunits")]
	public NotifyBattleUnitDataList templeUnits { get; set; }
	
	[Db("tserv")]
	public string templeServices { get; set; }
	
	[Db("giveUnit")]
	public bool giveUnit { get; set; }
	
	[Db("spentCoins")]
	public int spentCoins{ get; set; }
	
	[Db("spentGems")]
	public int spentGems{ get; set; }
	
	[Db("pitems")]
	public ItemIDCountList playerItems { get; set; }
	
	[Db("vitems")]
	public ItemIDCountList vaultItems { get; set; }
	
	[Db("sitems")]
	public ItemIDCountList sellItems { get; set; }
	
	[Db("bitems")]
	public ItemIDCountList shopItems { get; set; }
	
	[Db("bpitems")]
	public ItemIDCountList shopPackItems { get; set; }
	
	[Db("plpal")]
	public PersistentActionList playerEffects {get;set;}

	[Db("tdata")]
	public TrainingOutDataList trainingData {get;set;}

	[Db("bunits")]
	public ItemIDCountList buyUnits { get; set; }

	[Db("breakItems")]
	public ItemIDCountList breakItems { get; set; }

	[Db("equipedItems")]
	public InventoryToogleEquipedItemsList equipedItems { get; set; }

	[Db("unequipedItems")]
	public InventoryToogleEquipedItemsList unequipedItems { get; set; }

	[Db("lootItems")]
	public InventoryItemInfoList lootItems { get; set; }

	[Db("tpid")]
	public string target_player_id { get; set; }

	[Db("pname")]
	public string p_name { get; set; }

	[Db("ppass")]
	public string p_pass { get; set; }

	[Db("pmail")]
	public string p_mail { get; set; }

	[Db("preset")]
	public bool p_reset { get; set; }

	[Db("pbid")]
	public string p_bind_id { get; set; }

	[Db("pf0")]
	public string purchase_f0 { get; set; }

	[Db("pf1")]
	public string purchase_f1 { get; set; }

	[Db("pf2")]
	public string purchase_f2 { get; set; }

	[Db("llu")]
	public LangInput langIn { get; set; }

	[Db("ckt")]
	public int chestKeyType { get; set; }

	[Db("keyb")]
	public int addKeyBronze { get; set; }
	
	[Db("keys")]
	public int addKeySilver { get; set; }
	
	[Db("keyg")]
	public int addKeyGold { get; set; }
	
	[Db("keyc")]
	public int addKeyDiamond { get; set; }

	[Db("chpid")]
	public string chapterID{ get; set; }

	[Db("dup")]
	public string deviceUserPrefs { get; set; }

	[Db("ccode")]
	public string countryCode { get; set; }

	[Db("offset")]
	public int offset { get; set; }

	[Db("max")]
	public int max { get; set; }
	
	[Db("tourj")]
	public bool join{ get; set; }
	
	[Db("trid")]
	public string tournamentID { get; set; }
	
	[Db("gcdo")]
	public bool goblinChestClaim { get; set; }

	[Db("rvp")]
	public int rewardingVideoParam { get; set; }

	[Db("lor")]
	public bool loginOrRegister{ get; set; }

	/// <summary>
	/// Builds a readable list of the requested modes. It splits modes on commas, parses each piece
	/// as an int, casts it to RequestMode and joins the names with ", ". For "3,20" the result is
	/// the name of mode 3, then ", ", then the name of mode 20; a number with no enum member prints
	/// as its digits. A null modes throws on Split, and a non-numeric piece makes int.Parse throw
	/// FormatException.
	/// </summary>
	public string ModesAsString {
		
		get{ 				
			var builder = new System.Text.StringBuilder();
			
			var modes_str = modes.Split(new char[]{','});
			
			for(var i =0; i < modes_str.Length ; i ++)
			{
				var mode = int.Parse(modes_str[i]);
				
				builder.Append(((RequestMode)mode).ToString());
				
				// The separator goes only between entries, so the text never ends with ", ".
				if(i < modes_str.Length -1)
					builder.Append(", ");
			}
			
			return builder.ToString();
		}
	}
}

/// <summary>
/// Response container: each property carries the result of one request kind under a numeric Db key.
/// One call may combine several modes, so several of these can be filled in the same response.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<DBOutput>))]
public class DBOutput : DbBase
{
	public DBOutput(){}

	/// <summary>
	/// Serialized under "repr"; this is the only key here that is not numeric.
	/// </summary>
	[Db("repr")]
	public bool IsRepeatedRequest { get; set; }

	[Db("1")]
	public RequestStatusBarInfo.RequestStatusBarInfoResult StatusBarInfo { get; set;}
	
	[Db("2")]
	public RequestMapInfo.RequestMapInfoResult MapInfo { get; set; }
	
	[Db("3")]
	public RequestPlayerInventory.PlayerInventoryResult Inventory { get; set; }
	
	[Db("4")]
	public RequestPlayerParty.PlayerPartyResult Squad { get; set; }

	[Db("7")]
	public EnterQuestData EnterQuestInfo { get; set; }
	
	[Db("8")]
	public RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResult Explore { get; set; }
	
	[Db("10")]
	public RequestNotifyBattleResult NotifyBattle { get; set; }
	
	[Db("11")]
	public RequestDungeonClaimRewards.Data ClaimedRewards { get; set; }
	
	[Db("15")]
	public RequestBlacksmithSchematics.Data BlacksmithSchemas { get; set;}
	
	[Db("16")]
	public RequestBlacksmithAddSchematicSlots.Data BlacksmithAddSlots { get; set;}
	
	[Db("17")]
	public RequestBlacksmithCraft.Data BlacksmithCraftItems { get; set;}

	[Db("20")]
	public RequestPlayerUnits.PlayerUnitsResult PlayerUnits { get; set; }

	[Db("22")]
	public RequestTempleItems.Data TempleItems { get; set; }

	[Db("24")]
	public RequestVaultItems.Data VaultItems { get; set; }

	[Db("25")]
	public RequestVaultAddSlots.Data VaultAddedSlots { get; set; }


	[Db("28")]
	public Shared_Unique_IDList BreakItem { get; set; }

	[Db("29")]
	public RequestShopItems.Data ShopItems { get; set; }

	[Db("31")]
	public RequestTrainingItems.Data TrainingItems { get; set; }
	
	[Db("33")]
	public RequestMercenaries.RequestMercenariesResult Mercenaries { get; set;}
	
	[Db("34")]
	public Shared_Unique_IDList SavedMercs { get; set; }

	[Db("38")]
	public RefillStaminaResponse RefillStamina { get; set;}

	[Db("39")]
	public RequestGemPacks.Data GemPacks { get; set; }

	[Db("40")]
	public RequestValidatePurchase.Data GemPackValidate { get; set; }

	[Db("42")]
	public LangOutput LanguageOutput { get; set;}

	[Db("43")]
	public RequestRegister.RegisterResult Register { get; set; }

	[Db("44")]
	public ServerInfo ServerInfoResponse { get; set; }
	
	/// <summary>
	/// Unlike its neighbours, Balance is a plain string rather than a structured result.
	/// </summary>
	[Db("45")]
	public string Balance { get; set; }
	
	[Db("46")]
	public ReviveResponse Revive { get; set; }
	
	[Db("47")]
	public BattleReviveResponse BattleRevive { get; set; }
	
	[Db("48")]
	public ClaimKeyRewardsResponse KeyRewards { get; set; }

	[Db("49")]
	public LotteryItemsResponse LotteryItems { get; set; }

	[Db("50")]
	public LotteryOpenChestResponse LotteryLootItems { get; set; }
	
	[Db("56")]
	public MapChaptersResponse MapChapters { get; set; }
	
	[Db("57")]
	public ChapterQuestsResponse ChapterQuests { get; set; }

	[Db("58")]
	public LoginResponse Login { get; set; }

	[Db("62")]
	public ClaimLevelUpRewardsResponse LevelUpRewards { get; set; }
	
	[Db("63")]
	public DailyRewardsResponse DailyRewards { get; set; }
	
	[Db("64")]
	public DailyRewardsClaimResponse DailyRewardsClaimed { get; set; }

	[Db("65")]
	public RankingResponse RankedPlayers { get; set; }

	[Db("67")]
	public TournamentResponse Tournament { get; set; }

	[Db("68")]
	public TournamentPlayerList TournamentPlayers { get; set; }

	[Db("70")]
	public StaminaResponse Stamina { get; set; }
	
	[Db("71")]
	public GoblinChestResponce GoblinChest { get; set; }

	[Db("73")]
	public RewardingVideoItemList RewardingVideoTimers { get; set; }

	[Db("74")]
	public UnitInfo Unicorn { get; set; }

	[Db("76")]
	public ForgotPasswordResponse ForgotPass { get; set; }

	[Db("77")]
	public AppConfigurations Configurations { get; set; }

	/// <summary>
	/// Key "102" reuses the inventory result type under a separate property.
	/// </summary>
	[Db("102")]
	public RequestPlayerInventory.PlayerInventoryResult TestCreateItem { get; set; }

}

}

	/// <summary>
	/// Declares only its nested result type and an empty constructor; it has no send or receive
	/// here.
	/// </summary>
	public class RequestAdventurePopupInfo  : SagaRequest
	{
		[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RequestAdventurePopupInfoResult>))]
		public class RequestAdventurePopupInfoResult : DbBase
		{
			/// <summary>
			/// Rewards starts as an empty list rather than null.
			/// </summary>
			public RequestAdventurePopupInfoResult(){
				rewards = new RewardInfoList();
			}
			
			[Db("desc")]
			public string desc { get; set; }

			[Db("rewards")]
			public RewardInfoList rewards { get; set; }

			[Db("exp")]
			public float exp { get; set; }

			[Db("npc")]
			public string npc { get; set; }

			[Db("difficulty")]
			public QuestDifficulty difficulty { get;set; }
		}

		public RequestAdventurePopupInfo(){}
	}

	/// <summary>
	/// Declares only the Data payload, which DBOutput.ClaimedRewards carries under key "11".
	/// </summary>
	public class RequestDungeonClaimRewards : SagaRequest
	{
		[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<Data>))]
		public class Data : DbBase
		{
			/// <summary>
			/// Both lists start empty rather than null.
			/// </summary>
			public Data(){
				rewards = new InventoryItemInfoList();
				unitInfo = new UnitInfoList();
			}
			
			[Db("rewards")]
			public InventoryItemInfoList rewards { get; set; }

			[Db("unit")]
			public UnitInfoList unitInfo { get; set; }

			[Db("earned_exp")]
			public int earnedExp { get; set; }
		}
	}

/// <summary>
/// Asks the server code for a dungeon's popup details, using a player id and a quest id, and keeps
/// the parsed reply in Result.
/// </summary>
public class RequestDungeonPopupInfo : SagaRequest
{
	[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RequestDungeonPopupInfoResult>))]
	public class RequestDungeonPopupInfoResult : DbBase
	{
		/// <summary>
		/// All three collections start empty rather than null.
		/// </summary>
		public RequestDungeonPopupInfoResult(){
			rewards = new InventoryItemInfoList();
			collections = new RewardInfoList();
			persistentActions = new PersistentActionList();
		}
		
		[Db("desc")]
		public string desc { get; set; }
		
		[Db("rewards")]
		public InventoryItemInfoList rewards { get; set; }
		
		[Db("exp")]
		public float exp { get; set; }
		
		[Db("npc")]
		public string npc { get; set; }

		[Db("minLvl")]
		public int minLvl { get;set; }

		[Db("maxLvl")]
		public int maxLvl { get;set; }

		[Db("floors")]
		public int totalFloors { get;set; }

		[Db("reached")]
		public int floorReached { get;set; }

		[Db("cols")]
		public RewardInfoList collections { get;set; }

		[Db("status")]
		public QuestStatus status { get;set; }

		[Db("pacts")]
		public PersistentActionList persistentActions { get; set; }
		
		/// <summary>
		/// The title text that goes with persistentActions, under key "pacts_n".
		/// </summary>
		[Db("pacts_n")]
		public string persistentActionsTitle { get; set; }
	}

	/// <summary>
	/// Filled by New and read by send.
	/// </summary>
	protected string playerId;
	protected string questId;
	
	public RequestDungeonPopupInfo(){}
	
	/// <summary>
	/// Factory that configures and launches the request in one call. The ids are stored and the
	/// optional handlers are attached before start(), so any event that start raises already
	/// reaches them. The instance is returned so the caller can read Result once the finished
	/// callback fires.
	/// </summary>
	public static RequestDungeonPopupInfo New(string pid, string qid, RequestFinishedDelegate finished, RequestStartedDelegate started = null)
	{
		var o = new RequestDungeonPopupInfo();
		o.playerId = pid;
		o.questId = qid;
		if(started != null) o.OnRequestStarted += started;
		if(finished != null) o.OnRequestFinished += finished;
		o.start();

		return o;
	}
	
	/// <summary>
	/// Stays null until receive has run.
	/// </summary>
	public RequestDungeonPopupInfoResult Result;

	/// <summary>
	/// Both ids are required: ToString on a null playerId or questId throws NullReferenceException
	/// before anything is sent. The JSON keys "pid" and "qid" match the short names that DBInput
	/// uses for the same values.
	/// </summary>
	public override void send ()
	{
		JSONClass jc = new JSONClass();
		jc.Add("pid", playerId.ToString());
		jc.Add("qid", questId.ToString());
		
		RunJavaCode("requestDungeonPopupInfo", jc, this);
	}
	
	/// <summary>
	/// Parses the reply as RequestDungeonPopupInfoResult and replaces Result with it.
	/// </summary>
	public override void receive ()
	{
		Result = deserializeCodeResult<RequestDungeonPopupInfoResult>();
	}
}

/// <summary>
/// One reward entry; itemId is held as a SafeString rather than a plain string.
/// </summary>
[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RewardInfo>))]
public class RewardInfo : DbBase
{	
	public RewardInfo(){}
	
	[Db("iid")]
	public SafeString itemId { get; set; }
	
	[Db("icon")]
	public string icon { get; set; }
	
	[Db("name")]
	public string name { get; set; }

	[Db("count")]
	public int count { get; set; }

	[Db("desc")]
	public string description { get;set; }

	[Db("rarity")]
	public Rarity rarity { get; set; }

	[Db("type")]
	public RewardItemType type { get; set; }
}

	/// <summary>
	/// The table converter takes both the list type and its element type, unlike the class
	/// converter, which takes a single type.
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONTableConverter<RewardInfoList, RewardInfo>))]
	public class RewardInfoList : DbTable<RewardInfo>
	{
	    public RewardInfoList(){}
	}

/// <summary>
/// Declares only the result shape for entering an adventure; no send or receive is defined here.
/// </summary>
public class RequestEnterAdventureInfo : SagaRequest
{
	[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RequestEnterAdventureInfoResult>))]
	public class RequestEnterAdventureInfoResult : DbBase
	{
		/// <summary>
		/// adventureInfo and rewards are created up front; explores is not, so it stays null unless
		/// it is filled.
		/// </summary>
		public RequestEnterAdventureInfoResult(){
			adventureInfo = new AdventureDiscoveryInfo();
			rewards = new InventoryItemInfoList();
		}
		
		[Db("questId")]
		public string questId { get; set; }
		
		[Db("name")]
		public string name { get; set; }

		[Db("desc")]
		public string desc { get; set; }

		[Db("image")]
		public string image { get; set; }

		[Db("topo")]
		public QuestTopology Topology { get; set; }

		[Db("type")]
		public QuestType Type { get; set; }

		[Db("dif")]
		public QuestDifficulty Difficulty { get; set; }

		[Db("adventureInfo")]
		public AdventureDiscoveryInfo adventureInfo { get; set; }

		[Db("rewards")]
		public InventoryItemInfoList rewards { get; set; }

		[Db("status")]
		public QuestStatus status { get;set; }

		[Db("stamina_cost")]
		public int stamina_cost { get; set; }

		/// <summary>
		/// Uses the list type nested in RequestExploreDungeonQuestConfirm, the same type that
		/// RequestEnterDungeonInfoResult uses for its explores.
		/// </summary>
		[Db("explores")]
		public RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResultList explores { get;set; }

		[Db("mlvl")]
		public int monsterLevel { get; set; }
	}
}

public class RequestEnterDungeonInfo : SagaRequest
{
	[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RequestEnterDungeonInfoResult>))]
	public class RequestEnterDungeonInfoResult : DbBase
	{
		/// <summary>
		/// floor starts as an empty DungeonFloor instance instead of null.
		/// </summary>
		public RequestEnterDungeonInfoResult(){
			floor = new DungeonFloor();
		}
		
		[Db("questId")]
		public string questId { get; set; }
		
		/// <summary>
		/// The property is nameId, but the JSON key is "name"; descId maps to "desc" the same way.
		/// </summary>
		[Db("name")]
		public string nameId { get; set; }

		[Db("desc")]
		public string descId { get; set; }

		[Db("topo")]
		public QuestTopology Topology { get; set; }

		[Db("dif")]
		public QuestDifficulty Difficulty { get; set; }

		[Db("floor")]
		public DungeonFloor floor { get; set; }

		[Db("floorCount")]
		public int floorCount { get; set; }

		/// <summary>
		/// currentFloor ("current") and maxFloorReached ("reached") are separate values, so a floor
		/// that was reached earlier need not be the current one.
		/// </summary>
		[Db("current")]
		public int currentFloor { get; set; }

		[Db("reached")]
		public int maxFloorReached { get; set; }

		[Db("teleportPrice")]
		public int teleportPrice { get; set; }

		[Db("floorExp")]
		public int floorExperience { get; set; }

		[Db("status")]
		public QuestStatus status { get;set; }

		[Db("stamina_cost")]
		public int stamina_cost { get; set; }

		[Db("mlvl")]
		public int monsterLevel { get; set; }

		[Db("explores")]
		public RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResultList explores { get;set; }
	}
}

/// <summary>
/// Asks the server code to explore a dungeon quest on a given floor, and parses the reply into a
/// quest id and a stamina cost.
/// </summary>
public class RequestExploreDungeonQuest : SagaRequest
{
	[System.ComponentModel.TypeConverterAttribute(typeof(Saga.Database.JSONClassConverter<RequestExploreDungeonQuestResult>))]
	public class RequestExploreDungeonQuestResult : DbBase
	{
		public RequestExploreDungeonQuestResult(){}
		
		[Db("questId")]
		public SafeString questId { get; set; }
		
		/// <summary>
		/// The cost is held as a SafeFloat under the key "cost".
		/// </summary>
		[Db("cost")]
		public SafeFloat staminaCost { get; set; }
	}

	/// <summary>
	/// Set by New and read by send; floorIndex is the only numeric parameter.
	/// </summary>
	protected string playerId;
	protected string questId;
	protected int floorIndex;
	protected string dungeonQuestId;

	public RequestExploreDungeonQuestResult Result;
	
	public RequestExploreDungeonQuest(){}

	/// <summary>
	/// Same pattern as RequestDungeonPopupInfo.New, with two extra parameters: floorIndex and dqid,
	/// the dungeon quest id. Callbacks are attached before start() for the same reason.
	/// </summary>
	public static RequestExploreDungeonQuest New(string pid, string qid, int floorIndex, string dqid, RequestFinishedDelegate finished, RequestStartedDelegate started = null)
	{
		var o = new RequestExploreDungeonQuest();
		o.playerId = pid;
		o.questId = qid;
		o.floorIndex = floorIndex;
		o.dungeonQuestId = dqid;
		if(started != null) o.OnRequestStarted += started;
		if(finished != null) o.OnRequestFinished += finished;
		o.start();
		
		return o;
	}
	
	/// <summary>
	/// The three string ids must not be null, or ToString throws before anything is sent.
	/// floorIndex is sent as decimal text, so floor 2 goes out as "2".
	/// </summary>
	public override void send ()
	{
		JSONClass jc = new JSONClass();
		jc.Add("pid", playerId.ToString());
		jc.Add("qid", questId.ToString());
		jc.Add("floorIndex", floorIndex.ToString());
		jc.Add("dqid", dungeonQuestId.ToString());
		
		RunJavaCode("requestExploreDungeonQuest", jc, this);
	}
	
	/// <summary>
	/// Replaces Result with the parsed reply, which holds questId and staminaCost.
	/// </summary>
	public override void receive ()
	{
		Result = deserializeCodeResult<RequestExploreDungeonQuestResult>();
	}
}
