using UnityEngine;
using AE;
using SimpleJSON;
using Saga;
using Saga.Common;
using Saga.Security;
using Saga.Database;
using System.ComponentModel;

/// <summary>
/// Gets whatever data is necessary to start a battle
/// playerId, questId: should be self-explanatory
/// floorIndex: if you are trying to start a battle with a boss, pass the index of the boss's floor
/// dungeonQuestId: if you are trying to start a battle for a boss, then send the id of the dungeon here as well
/// </summary>
public class RequestExploreDungeonQuestConfirm : SagaRequest
{
	protected string playerId;
	protected string questId;
	protected int floorIndex;
	protected string dungeonQuestId;
	public RequestExploreDungeonQuestConfirmResult Result;

	public RequestExploreDungeonQuestConfirm() : base(){}

	public static RequestExploreDungeonQuestConfirm New(
		string pid, string qid, int floorIndex, string dqid,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null)
	{
		var request				= new RequestExploreDungeonQuestConfirm();
		request.playerId		= pid;
		request.questId			= qid;
		request.floorIndex		= floorIndex;
		request.dungeonQuestId	= dqid;
		if (started != null) request.OnRequestStarted	+= started;
		if (finished != null) request.OnRequestFinished	+= finished;

		request.start();
		return request;
	}

	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send()
	{
		var json = new JSONClass();
		json.Add( "pid", playerId.ToString() );
		json.Add( "qid", questId.ToString() );
		json.Add( "floorIndex", floorIndex.ToString() );
		json.Add( "dqid", dungeonQuestId.ToString() );
		
		RunJavaCode("requestExploreDungeonQuestConfirm", json, this);
	}

	override public void receive()
	{
		Result = deserializeCodeResult<RequestExploreDungeonQuestConfirmResult>();
	}

	/// <summary>
	/// The result of a request to open a dungeon
	/// </summary>
	[TypeConverter(typeof(JSONTableConverter<RequestExploreDungeonQuestConfirmResultList, RequestExploreDungeonQuestConfirmResult>))]
	public class RequestExploreDungeonQuestConfirmResultList : DbTable<RequestExploreDungeonQuestConfirmResult> {}
	[TypeConverter(typeof(JSONClassConverter<RequestExploreDungeonQuestConfirmResult>))]
	public class RequestExploreDungeonQuestConfirmResult : DbBase
	{
		[Db("questId")]		public SafeString questId { get; set; }			//the quest id that is being played
		[Db("stamina")]		public SafeFloat staminaHasNow { get; set; }	//updated stamina amount after verifying and paying stamina for the battle
		[Db("encounterType")]	public EncounterType encounterType { get; set; }//encounter type of this encounter (for playing music and stuff)
		[Db("battleInfo")]	public BattleInfo battleInfo { get; set; }		//the battle to be played
		[Db("loot")]		public InventoryItemInfoList items { get; set; }		//the inventory items that would be rewarded for playing this battle
		[Db("debuff")]		public SkillInfo debuff { get; set; }			//the skill that is effecting player's party
		
		public RequestExploreDungeonQuestConfirmResult() : base() {
			this.battleInfo = new BattleInfo();
			this.items = new InventoryItemInfoList();
			this.debuff = new SkillInfo();
		}
	}
}

/// <summary>
/// Gets whatever data is necessary to start a battle
/// playerId0: should be connected player
/// playerId1: should be player to battle
/// </summary>
public class RequestBattlePvA : SagaRequest
{
	protected string playerId0;
	protected string playerId1;
	public RequestBattlePvAResult Result;

	public RequestBattlePvA() : base(){}

	public static RequestBattlePvA New(
		string pid, string pid2,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null)
	{
		var request				= new RequestBattlePvA();
		request.playerId0		= pid;
		request.playerId1		= pid2;
		if (started != null) request.OnRequestStarted	+= started;
		if (finished != null) request.OnRequestFinished	+= finished;
		
		request.start();
		return request;
	}

	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send()
	{
		var json = new JSONClass();
		json.Add( "pid0", playerId0.ToString() );
		json.Add( "pid1", playerId1.ToString() );
		
		RunJavaCode("requestBattlePvA", json, this);
	}

	override public void receive()
	{
		Result = deserializeCodeResult<RequestBattlePvAResult>();
	}

	/// <summary>
	/// The result of a request to start a battle against another player
	/// </summary>
	[TypeConverter(typeof(JSONClassConverter<RequestBattlePvAResult>))]
	public class RequestBattlePvAResult : DbBase
	{
		[Db("battleInfo")]	public BattleInfo battleInfo { get; set; }		//the battle to be played
		
		public RequestBattlePvAResult() : base() {
			this.battleInfo = new BattleInfo();
		}
	}
}		

public class RequestCustomBattleInfo : SagaRequest
{
	protected string playerId;
	protected string questId;
	protected int floorIndex;
	protected string dungeonQuestId;
	public RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResult Result;
	
	public RequestCustomBattleInfo() : base() { }

	public static RequestCustomBattleInfo New (
		string pid, string qid, int floorIndex, string dqid,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null) {
		
		var request			= new RequestCustomBattleInfo ();
		request.playerId		= pid;
		request.questId			= qid;
		request.floorIndex		= floorIndex;
		request.dungeonQuestId	= dqid;
		if (started != null)			request.OnRequestStarted	+= started;
		if (finished != null)			request.OnRequestFinished	+= finished;
		
		request.start ();
		return request;
	}
	
	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send () {

		var json = new JSONClass();
		json.Add("pid",			playerId.ToString());
		json.Add("qid",			questId.ToString());
		json.Add("floorIndex",	floorIndex.ToString());
		json.Add("dqid",		dungeonQuestId.ToString());
		RunJavaCode("requestCustomBattleInfo", json, this);
	}
	
	override public void receive () {
		Result = deserializeCodeResult<RequestExploreDungeonQuestConfirm.RequestExploreDungeonQuestConfirmResult>();
	}
}
