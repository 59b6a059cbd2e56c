/*
 * Holds the record of one battle: the player's and the enemy's units, items and levels, the quest
 * and location context, the reward figures and the mode. Each persisted property is tagged with
 * its Db key and converted to and from JSON through the attached converter. The constructor fills
 * every collection with an empty list and sets neutral defaults, so a fresh instance has no null
 * lists. BattleInfoBaseList is the table type used when several records are serialized together.
 */
using SimpleJSON;

using Saga.Database.Entities;
using Saga.Database;
using Saga.Common;

[System.ComponentModel.TypeConverter(typeof(JSONClassConverter<BattleInfoBase>))]
public class BattleInfoBase : DbEntity
{
	/// <summary>
	/// The default value None (0) is what pvpResult holds until something sets it; pvpResult is a
	/// plain field with no Db key.
	/// </summary>
	public enum PvPResult
	{
		None = 0,
		Victory,
		Defeat,
		EnemyLeft,
		CurrentPlayerLeft,
	}

	// base params
	[Db("title")]	public string			  ReplayName	 { get; set; }

	// player data
	[Db("playerId")]		public string		PlayerId		 { get; set; }
	[Db("playerName")]		public string		PlayerName		 { get; set; }
	[Db("playerLevel")]		public int			PlayerLevel		 { get; set; }
	[Db("playerUnits")]		public UnitInfoList PlayerUnits		 { get; set; }
	[Db("playerItems")]		public InventoryItemInfoList PlayerItems { get; set; }
	[Db("playerEffects")]	public PersistentActionList PersistentPlayerActions { get; set; }

	// boss killed
	[Db("bk")]	   public bool			  bossKilled	 { get; set; }

	// quest/location data
	[Db("questName")]		 public string	 QuestName		{ get; set; }
	[Db("questDescription")] public string	 QuestDescription { get; set; }
	[Db("locationName")]	 public string	 LocationName	  { get; set; }
	[Db("locationDescription")] public string LocationDescription { get; set; }
	[Db("locationSkin")]	 public string	 LocationSkin	  { get; set; }
	[Db("mainQuestId")]		 public string	 MainQuestId	  { get; set; }
	[Db("floor")]			 public int		 Floor			  { get; set; }

	// exp/rewards
	[Db("exp")]					 public float Experience	   { get; set; }
	[Db("price_res")]			 public int	  PriceGemsResurrect  { get; set; }
	/// <summary>
	/// These multipliers and gem counters have no Db key; the constructor sets the multipliers to
	/// 1.
	/// </summary>
	public float				 PlayerExperienceMult  { get; set; }
	public float				 UnitExperienceMult	   { get; set; }
	public int					 CoinsMult			   { get; set; }
	public int					 GemsMult			   { get; set; }
	[Db("gems")]				 public int			   GemsHad			   { get; set; }
	public int					GemsGained			  { get; set; }
	public int					GemsBought			  { get; set; }

	[Db("subQuestId")]			 public string SubQuestId	   { get; set; }

	/// <summary>
	/// The first wave is stored under the key firstWave, while totalWaves holds the wave count
	/// separately.
	/// </summary>
	[Db("firstWave")]			 public WaveInfo WaveInfo	   { get; set; }
	[Db("totalWaves")]			 public int weavesCount	   { get; set; }
	
	// enemy data
	[Db("enemyId")]				 public string EnemyId		  { get; set; }
	[Db("enemyName")]			 public string EnemyName	  { get; set; }
	[Db("enemyLevel")]			 public int	   EnemyLevel		  { get; set; }
	[Db("enemyUnits")]			 public UnitInfoList EnemyUnits	  { get; set; }
	[Db("enemyItems")]			 public InventoryItemInfoList EnemyItems { get; set; }

	[Db("itemsGained")]			 public InventoryItemInfoList ItemsGained { get; set; }
	[Db("itemsUsed")]			 public ItemRefList ItemsUsed { get; set; }

	[Db("mode")]				 public BattleMode mode { get; set; }
	
	public PvPResult pvpResult;
	
	public int MonstersSuperSkillRate = 0;
	public int MonstersSuperSkillCooldown = 0;

	public BattleInfoBase() : base()
	{
		PlayerUnits = new UnitInfoList();
		PlayerItems = new InventoryItemInfoList();

		EnemyUnits = new UnitInfoList();
		EnemyItems = new InventoryItemInfoList();
		WaveInfo = new WaveInfo();

		PersistentPlayerActions = new PersistentActionList();
		ItemsGained	= new InventoryItemInfoList();
		ItemsUsed = new ItemRefList();
		
		// Neutral factors of 1, so a value scaled by them stays unchanged until something raises
		// them.
		PlayerExperienceMult = 1.0f;
		UnitExperienceMult = 1.0f;
		CoinsMult = 1;
		GemsMult = 1;

		// Empty strings rather than null, so string checks see a fresh record as having no player
		// or quest ids.
		PlayerId = "";
		MainQuestId = "";
		SubQuestId = "";
		
		// PvE stays the mode unless a parsed value replaces it.
		mode = BattleMode.PvE;
	}

	/// <summary>
	/// True only when the player id, enemy id, enemy name and player name are all non-null and
	/// non-empty. A fresh record fails because the constructor leaves PlayerId empty and the names
	/// unset.
	/// </summary>
	public bool IsValidPvP()
	{
		return !string.IsNullOrEmpty( PlayerId ) && !string.IsNullOrEmpty( EnemyId ) && !string.IsNullOrEmpty( EnemyName ) && !string.IsNullOrEmpty( PlayerName );
	}
}

/// <summary>
/// The converter serializes the whole list as one JSON table of BattleInfoBase rows.
/// </summary>
[System.ComponentModel.TypeConverter(typeof(JSONTableConverter<BattleInfoBaseList, BattleInfoBase>))]
public class BattleInfoBaseList : DbTable<BattleInfoBase>
{
	public BattleInfoBaseList() : base()
	{
	}
}
