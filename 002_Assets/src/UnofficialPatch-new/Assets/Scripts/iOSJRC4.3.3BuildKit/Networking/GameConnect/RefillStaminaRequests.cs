using System.ComponentModel;
using UnityEngine;
using SimpleJSON;
using Saga;
using Saga.Common;
using Saga.Database;
using Saga.Security;

public class RequestRefillStaminaConfirm : SagaRequest
{
	protected string playerId;
	protected int optionInd;
	public RequestRefillStaminaConfirmResult Result;

	public RequestRefillStaminaConfirm() : base(){}

	public static RequestRefillStaminaConfirm New (
		string pid, int optionIndex,
	                                               RequestFinishedDelegate finished,
	                                               RequestStartedDelegate started = null) {

		var request				= new RequestRefillStaminaConfirm ();
		request.playerId		= pid;
		request.optionInd		= optionIndex;
		if (started != null)			request.OnRequestStarted	+= started;
		if (finished != null)			request.OnRequestFinished	+= finished;
	
		request.start ();
		return request;
	}

	/// This should be overridden by sub-classes such that the initiation and stopping of
	/// your request is called through this function.
	override public void send () {
	
		var json = new JSONClass ();
		json.Add ("pid",			playerId.ToString());
		json.Add ("oid",			optionInd.ToString());
	
		RunJavaCode ("requestRefillStaminaConfirm", json, this);
	}

	override public void receive() {
		Result = deserializeCodeResult<RequestRefillStaminaConfirmResult> ();
	}

	public class RequestRefillStaminaConfirmResult : DbBase {
		[Db("name")]		public SafeString name { get; set; }						//my name
		[Db("stamina")]		public SafeFloat stamina { get; set; }						//current stamina after refill
		[Db("max_stamina")]	public SafeFloat maxStamina { get; set; }					//stamina cap
		[Db("sps")]			public SafeFloat staminaPerSecond { get; set; }				//stamina per second-- the rate of stamina gained per second
		[Db("gems")]		public SafeInt gems { get; set; }							//how many gems you have left (after paying for it)
		[Db("time")]		public SafeInt coins { get; set; }							//time left for refilling (if any)

		public RequestRefillStaminaConfirmResult() : base() {
			this.name = default(SafeString);
			this.stamina = default(SafeFloat);
			this.maxStamina = default(SafeFloat);
			this.staminaPerSecond = default(SafeFloat);
			this.gems = default(SafeInt);
			this.coins = default(SafeInt);
		}
	}
}

/// This represents all the possible information given to you from the
/// backend about a stamina refill option
[TypeConverter(typeof(JSONClassConverter<RefillOption>))]
public class RefillOption : DbEntity
{
	[Db("name")]		public SafeString Title { get; set; }			//short name
	[Db("stamina")]		public SafeInt Stamina { get; set; }				//how much stamina it restores
	[Db("gems")]		public SafeInt CostGems { get; set; }			//how much it costs in gems
	[Db("time")]		public SafeInt CostTime { get; set; }			//how much to wait
}

[TypeConverter(typeof(JSONTableConverter<RefillOptionList, RefillOption>))]
public class RefillOptionList : DbTable<RefillOption> {
}
