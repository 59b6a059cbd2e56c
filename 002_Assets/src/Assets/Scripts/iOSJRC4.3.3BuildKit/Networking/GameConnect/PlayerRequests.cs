/*
 * Fetches the player's status-bar data and sends profile changes back to the backend. Each
 * request's static New stores its inputs, subscribes any non-null started and finished callbacks,
 * calls start and returns the request. send packs the inputs into a JSONClass and passes it to
 * RunJavaCode with a command name and this request; receive deserializes the reply into
 * RequestStatusBarInfoResult. That result also adjusts level and experience locally, reading each
 * level's exp_max from the PlayerLevelData table it holds.
 */
using UnityEngine;
using SimpleJSON;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Security;
using System.ComponentModel;

public class RequestStatusBarInfo : SagaRequest
{
    protected string playerId;
    /// <summary>
    /// Sent as "1" or "0" under the needlevel key, not as a JSON boolean.
    /// </summary>
    private bool needLevelInfo;
    public RequestStatusBarInfoResult Result;

    public RequestStatusBarInfo():base(){}

    /// <summary>
    /// Fields are assigned before start is called, and null callbacks are skipped rather than
    /// subscribed.
    /// </summary>
    public static RequestStatusBarInfo New(string pid, bool needLevelInfo, RequestFinishedDelegate finished, RequestStartedDelegate started = null) {
        RequestStatusBarInfo request = new RequestStatusBarInfo();
        request.playerId = pid;
        request.needLevelInfo = needLevelInfo;
        if (started != null) request.OnRequestStarted += started;
        if (finished != null) request.OnRequestFinished += finished;

        request.start();
        return request;
    }

    /// This should be overridden by sub-classes such that the initiation and stopping of
    /// your request is called through this function.
    override public void send() {
        var json = new JSONClass();
        // playerId must be non-null because ToString is called on it directly.
        json.Add("pid", playerId.ToString());
        json.Add("needlevel", needLevelInfo ? "1" : "0");
        
        RunJavaCode("requestStatusBarInfo", json, this);
    }

    override public void receive() {
        Result = deserializeCodeResult<RequestStatusBarInfoResult>();
    }

    [TypeConverter(typeof(JSONClassConverter<RequestStatusBarInfoResult>))]
    public class RequestStatusBarInfoResult : DbBase {
        [Db("name")]    public SafeString name { get; set; }
        [Db("gems")]    public SafeInt gems { get; set; }
        [Db("coins")]   public SafeInt coins { get; set; }
        [Db("exp")]     public int experienceCurrent { get; set; }
        [Db("level")]   public int level { get; set; }
        [Db("level_max")]   public int level_max { get; set; }
        /// <summary>
        /// Level table that GetCurrentLevelData searches; the constructor gives it an empty table,
        /// so it is non-null on a new object.
        /// </summary>
        [Db("")]   public PlayerLevelData playerLvlData { get; set; }
        [Db("stm_curr")]    public float StaminaCurrent { get; set; }
        [Db("stm_max")]     public float StaminaMax { get; set; }
        [Db("ref1STm")]     public int refill1StaminaInSeconds { get; set; }
        [Db("")]     public int refillStaminaCost { get; set; }
        [Db("sqal")]     public bool IsSquadAlive { get; set; }
        [Db("monstr_killed")]     public int monstersKilled { get; set; }
        [Db("monstr_discovered")]     public SafeInt monstersDiscovered { get; set; }
        [Db("advent_completeed")]     public SafeFloat adventuresCompleted { get; set; }
        [Db("adv_discovered")]     public SafeInt adventuresDiscovered { get; set; }
        [Db("boss_killed")]     public SafeInt bossKilled { get; set; }
        [Db("dungeons_discovered")]     public SafeFloat dungeonDiscovered { get; set; }
        [Db("coins_gathered")]     public SafeInt coinsGathered { get; set; }
        [Db("max_coins_posessed")]     public SafeInt maxCoinsPosessed { get; set; }
        [Db("items_crafted")]     public SafeInt itemsCrafted { get; set; }
        [Db("unique_items_found")]     public int uniqueItemsFound { get; set; }
        [Db("mercs_count")]     public int mercsCount { get; set; }
        [Db("mercs_time_left")]     public long mercsTimeLeft { get; set; }
        [Db("reg_date")]     public long registerDateMilis { get; set; }
        [Db("lrrl")]     public int levelRewardsReceivedLast { get; set; }
        [Db("dr_min")]     public int DailyRewardsMin { get; set; }
        [Db("dr_max")]     public int DailyRewardsMax { get; set; }
        [Db("gc_data")]     public GCBalanceItemList GoblinChestData { get; set; }
        [Db("his")]     public bool HasInfiniteStamina { get; set; }
        [Db("hti")]     public bool HasTrapImmune { get; set; }
        [Db("hut")]     public Saga.Common.Tier HighestMercTier { get; set; }
        [Db("freestm")]     public int freeStaminaRestore { get; set; }
        /// <summary>
        /// Daily reward day thresholds: every day from 1 to 30, then 40, 60, 80 and 100.
        /// </summary>
        private int[] days = new int[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 40, 60, 80, 100 };
        /// <summary>
        /// True when a threshold in days is above DailyRewardsMin and at most DailyRewardsMax. For
        /// example, Min 30 and Max 35 gives false because the next threshold after 30 is 40, while
        /// Min 30 and Max 40 gives true. If Min is equal to or above Max, the result is always
        /// false.
        /// </summary>
        public bool HasUnclaimedDailyRewards { 
            get {
                if (DailyRewardsMin < DailyRewardsMax) {
                    for (int i = 0; i < days.Length; i++) {
                        if (days[i] > DailyRewardsMin && days[i] <= DailyRewardsMax)
                            return true;
                    }
                }
                
                return false;
            }
        }
        
        public RequestStatusBarInfoResult() : base() {
            this.name = default(SafeString);
            this.gems = default(SafeInt);
            this.coins = default(SafeInt);

            this.experienceCurrent = (int)default(SafeInt);
            this.level = (int)default(SafeInt);
            this.playerLvlData = new PlayerLevelData();
        }

        /// <summary>
        /// Both experience methods read exp_max from this row on every pass of their loops, so the
        /// table needs a row for each level they pass through.
        /// </summary>
        public PlayerLevel GetCurrentLevelData() {
            return playerLvlData.GetItemByLevel(level);
        }

        /// <summary>
        /// Adds experience one level at a time, with exp_max as the amount needed within the
        /// current level, since experienceCurrent restarts at 0 after each level-up. Any amount
        /// left on reaching level_max is dropped, and zero or negative input changes nothing.
        /// Example: level 1 with exp_max 100, experienceCurrent 80 and addExp 50 gives dif 20, so
        /// 30 carries into level 2. With exp_max 150 there, experienceCurrent ends at 30 and the
        /// method returns true.
        /// </summary>
        public bool AddExperience(int addExp) {
            bool leveledUp = false;
            while (addExp > 0 && level < level_max) {
                int needed = (int)GetCurrentLevelData().exp_max;
                int dif = needed - experienceCurrent;
                // The comparison is strict, so when dif equals addExp exactly the level still goes
                // up and experienceCurrent ends at 0.
                if (dif > addExp) {
                    experienceCurrent += addExp;
                    addExp = 0;
                } else {
                    addExp -= dif;
                    experienceCurrent = 0;
                    level++;
                    leveledUp = true;
                }
            }
            return leveledUp;
        }

       /// <summary>
       /// Removes experience, dropping a level whenever experienceCurrent cannot cover what remains
       /// and refilling it to one below the lower level's exp_max. Example: level 2,
       /// experienceCurrent 30 and remExp 50: spending 31 drops to level 1 and leaves 19. With
       /// exp_max 100 there, experienceCurrent becomes 99 and then 80, and the method returns true.
       /// Zero or negative input changes nothing.
       /// </summary>
       public bool RemoveExperience(int remExp) {
            bool leveledDown = false;
            AE.Utils.printFormat("rempExp[{0}], expCur[{1}], level[{2}]", remExp, experienceCurrent, level);
            while (remExp > 0) {

                int needed = (int)GetCurrentLevelData().exp_max;
                // Because the test is >=, removing exactly experienceCurrent leaves 0 at the same
                // level.
                if (experienceCurrent >= remExp) {
                    experienceCurrent -= remExp;
                    remExp = 0;
                } else {
                    AE.Utils.printFormat("rempExp[{0}], expCur[{1}], level[{2}]", remExp, experienceCurrent, level);
                    // The extra 1 pays for the step from 0 down to the previous level's top value,
                    // exp_max - 1.
                    remExp -= (experienceCurrent + 1);
                    level--;
                    experienceCurrent = (int)GetCurrentLevelData().exp_max - 1;
                    leveledDown = true;
                }
            }
            return leveledDown;
        }
    }
}

[TypeConverter(typeof(JSONTableConverter<PlayerLevelData, PlayerLevel>))]
public class PlayerLevelData : DbTable<PlayerLevel> {
    /// <summary>
    /// Matches on lvl cast from SafeInt to int.
    /// </summary>
    public PlayerLevel GetItemByLevel(int level) {
        return Find(obj => (int)obj.lvl == level);
    }
}

[TypeConverter(typeof(JSONClassConverter<PlayerLevel>))]
public class PlayerLevel : DbBase {

    [Db("lvl")]			public SafeInt lvl { get; set; }
    [Db("exp_min")]		public SafeInt exp_min { get; set; }
    [Db("exp_max")]		public SafeInt exp_max { get; set; }
    [Db("stamina_max")]	public SafeInt stamina_max { get; set; }
    [Db("sec_per_stamina")]	public SafeInt sec_per_stamina { get; set; }

    /// <summary>
    /// Mathf.InverseLerp maps currentExp onto 0..1 between exp_min and exp_max and clamps values
    /// outside that range. For example, exp_min 100 and exp_max 200 give 0.5 for currentExp 150 and
    /// 1 for 250.
    /// </summary>
    public float LevelProgress(float currentExp){
        return Mathf.InverseLerp((float)exp_min, (float)exp_max, currentExp);
    }
}

public class RequestUpdatePlayerProfile : SagaRequest
{
    protected string playerId;
	protected string name;
	protected int addGold;
	protected int addGems;

	public RequestUpdatePlayerProfile() : base(){}

	public static RequestUpdatePlayerProfile New (
		string pid,	string name, int addGold, int addGems,
	                               RequestFinishedDelegate finished,
	                               RequestStartedDelegate started = null) {

		var request				= new RequestUpdatePlayerProfile ();
        request.playerId = pid;
        request.name = name;
		request.addGems = addGems;
		request.addGold = addGold;
		if (started != null)			request.OnRequestStarted	+= started;
		if (finished != null)			request.OnRequestFinished	+= finished;
	
		request.start ();
		return request;
	}

	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send () {
		
		var json = new JSONClass ();
		json.Add ("pid",		playerId.ToString());
        // Only pid is always sent. A null or empty name is left out of the payload, and a gold or
        // gem amount of 0 sends no addGold or addGems key.
        if (name != null && name.Length > 0)
		    json.Add ("name",		name);
		if (addGems != 0)
			json.Add ("addGems",	addGems.ToString());
		if (addGold != 0)
			json.Add ("addGold",	addGold.ToString());
		
		RunJavaCode ("requestUpdatePlayerProfile", json, this);
	}
}
