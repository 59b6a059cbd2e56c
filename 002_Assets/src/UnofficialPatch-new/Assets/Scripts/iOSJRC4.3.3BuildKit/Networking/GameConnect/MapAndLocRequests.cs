using UnityEngine;
using AE;
using SimpleJSON;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Security;
using System.ComponentModel;

/// <summary>
/// Gets the necessary map infos to build the map.
/// Passing up a playerId gets you the code JSON results which has fields such as
///	playerLocationQuestID from which you can figure out which map to load and show the
///	player at.
/// </summary>
public class RequestMapInfo : SagaRequest
{
	protected string playerId;
	public RequestMapInfoResult Result;
	
	public RequestMapInfo() : base() { }

	public static RequestMapInfo New (
		string pid,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null) {
		
		var request			= new RequestMapInfo ();
		request.playerId		= pid;
		if (started != null)			request.OnRequestStarted	+= started;
		if (finished != null)			request.OnRequestFinished	+= finished;
		
		request.start ();
		return request;
	}
	
	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send () {
		var json = new JSONClass();
		json.Add("pid", playerId.ToString());
		Debug.Log("RequestMapInfo: " + json.ToString());
		RunJavaCode("requestMapInfo", json, this);
	}
	
	override public void receive () {
		Result = deserializeCodeResult<RequestMapInfoResult>();
	}
	
	/// <summary>
	/// The result of a request to open the current map
	/// </summary>
	[TypeConverter(typeof(JSONClassConverter<RequestMapInfoResult>))]
	public class RequestMapInfoResult : DbBase
	{
		[Db("lqid")] public string LastQuestID { get; set; }	//the quest id that the player was last seen at
		[Db("kc")] public int TotalLotteryKeysCount { get; set; }	//how many lottery keys the player has


		public RequestMapInfoResult () : base() { }
	}
}


/// This represents all the possible information given to you from the
/// backend to initialize a location
[TypeConverter(typeof(JSONClassConverter<EncounterInfo>))]
public class EncounterInfo : DbBase
{
	[Db("title")]		public string Name { get; set; }					//short name
	[Db("desc")]		public string Description { get; set; }				//long description of the location
	[Db("skin")]		public string LocationImage { get; set; }			//eg tile filename for the map texture atlas
	[Db("status")]		public QuestStatus Status { get; set; }				//completed, completable, next, unreachable
	[Db("type")]		public QuestType Type { get; set; }					//story, battle, dungeon, castle, etc.
	[Db("topo")]		public QuestTopology Topology { get; set; }			//big dungeon or small?
	[Db("dif")]			public QuestDifficulty Difficulty { get; set; }		//easy, meidum, or hard?
	[Db("qid")]			public SafeString QuestID { get; set; }				//quest id
	[Db("exp0")]		public SafeFloat expMin { get; set; }				//min exp that a player will gain in the encounter... cause debt!
	[Db("exp1")]		public SafeFloat expMax { get; set; }				//max exp that a player will gain in the encounter... don't cause debt though
	[Db("x")] 			public float X { get; set; }						//x-dist from 0
	[Db("y")] 			public float Y { get; set; }						//y-dist from 0 (make it more like 0 of the visible region)
	[Db("info")]		public RequestDungeonPopupInfo.RequestDungeonPopupInfoResult popupInfo { get; set; } //checkpoints for dungeons

	public EncounterInfo() : base() { 
		this.QuestID = default(SafeString);
		this.expMin = default(SafeFloat);
	}
}

[TypeConverter(typeof(JSONClassConverter<EncounterInfoRef>))]
public class EncounterInfoRef : DbBase
{
	[Db("qid")] public SafeString QuestID { get; set; }				//quest id
	
	public EncounterInfoRef() : base() {
		this.QuestID = default(SafeString);
	}
}

[TypeConverter(typeof(JSONTableConverter<EncounterInfoRefList, EncounterInfoRef>))]
public class EncounterInfoRefList : DbTable<EncounterInfoRef> {}

[TypeConverter(typeof(JSONTableConverter<EncounterInfoList, EncounterInfo>))]
public class EncounterInfoList : DbTable<EncounterInfo> {
	
}

/// This represents all the possible information given to you from the
/// backend to initialize a location
[TypeConverter(typeof(JSONClassConverter<RegionInfo>))]
public class RegionInfo : DbBase
{
	[Db("title")]			public string Name { get; set; }					//short name
	[Db("desc")]			public string Description { get; set; }				//long description of the region
	[Db("x")] 				public float X { get; set; }						//x-dist from 0
	[Db("y")] 				public float Y { get; set; }						//y-dist from 0 (make it more like 0 of the visible region)
	[Db("locked")]			public bool  Locked {get; set; }					//if the region is locked
	[Db("skin")]			public string skin {get; set;}						//region skin
}

[TypeConverter(typeof(JSONTableConverter<RegionInfoList, RegionInfo>))]
public class RegionInfoList : DbTable<RegionInfo> {}
