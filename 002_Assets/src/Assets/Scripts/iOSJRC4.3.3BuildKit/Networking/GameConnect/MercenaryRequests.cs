using UnityEngine;
using SimpleJSON;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Security;
using System.ComponentModel;

/// <summary>
/// Gets the mercenaries currently available to the player
/// playerId: should be self-explanatory
/// </summary>
public class RequestMercenaries : SagaRequest
{
	public RequestMercenariesResult Result;
	protected SafeString playerId = string.Empty;
	
	public RequestMercenaries() : base(){}
	
	public static RequestMercenaries New(
		string pid,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null)
	{
		var request				= new RequestMercenaries();
		request.playerId		= pid;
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
		
		RunJavaCode("requestMercenaries", json, this);
	}
	
	override public void receive()
	{
		Result = deserializeCodeResult<RequestMercenariesResult>();
	}
	
	/// <summary>
	/// The result of a request for the available mercenaries
	/// </summary>
	[TypeConverter(typeof(JSONClassConverter<RequestMercenariesResult>))]
	public class RequestMercenariesResult : DbBase
	{
		[Db("units")]	public MercenaryInfoList mercenaries { get; set; }	//mercenaries some mercenaries will be added to this list
		[Db("tl")]	public int timeLeft { get; set; }	//how many milliseconds left until next batch of mercenary spawn

		public RequestMercenariesResult() : base() {
			this.mercenaries = new MercenaryInfoList();
		}
	}
}

/// This represents all info about a specific unit (eg for Squad management)
[TypeConverter(typeof(JSONTableConverter<MercenaryInfoList, MercenaryInfo>))]
public class MercenaryInfoList : DbTable<MercenaryInfo> {}
[TypeConverter(typeof(JSONClassConverter<MercenaryInfo>))]
public class MercenaryInfo : UnitInfo
{
	[Db("cpId")]	public string catchPhraseId { get; set; }//catch phrase id
	[Db("price")]	public int unitPrice { get; set; }	//price to recruit this unit
	[Db("price_max")]	public int unitPriceMax { get; set; }	//max price to recruit this unit
	
	public MercenaryInfo() : base() {}
}

/// <summary>
/// Hires the given mercenaries for the player
/// playerId: should be self-explanatory
/// unitIds: the ids of the mercenaries to hire
/// </summary>
public class RequestHireMercenary : SagaRequest
{
	protected string[] unitIds;
	protected SafeString playerId = string.Empty;
	
	public RequestHireMercenary() : base(){}
	
	public static RequestHireMercenary New(
		string pid, string[] unitIds,
		RequestFinishedDelegate finished,
		RequestStartedDelegate started = null)
	{
		var request				= new RequestHireMercenary();
		request.playerId		= pid;
		request.unitIds			= unitIds;
		if (started != null) request.OnRequestStarted	+= started;
		if (finished != null) request.OnRequestFinished	+= finished;
		
		request.start();
		return request;
	}
	
	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send()
	{
		var jsonArray = new JArray();
		foreach (var i in unitIds) {
			var json = new JSONClass();
			json.Add("id", i);
			jsonArray.Add(json);
		}
		
		var result = new JSONClass();
		result.Add( "pid", playerId.ToString() );
		result.Add( "uids", jsonArray );
		Debug.Log(result.ToString());
		RunJavaCode("requestHireMercenary", result, this);
	}
}
