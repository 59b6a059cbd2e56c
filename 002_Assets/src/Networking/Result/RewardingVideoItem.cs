using System;
using System.ComponentModel;
using Saga.Database;
using SimpleJSON;

/// <summary>
/// This represents the timer of one rewarded video given to you from the backend: how long until it can be watched again
/// </summary>
[TypeConverter(typeof(JSONClassConverter<RewardingVideoItem>))]
public class RewardingVideoItem : DbBase {
	[Db("type")]		public int type { get; set; }			//one of RewardingVideoType
	[Db("tl")]			public long timeLeft { get; set; }		//milliseconds left when the backend answered

	private DateTime received = DateTime.UtcNow;

	public override void OnParseFinished(JSONClass jc) {
		base.OnParseFinished(jc);
		received = DateTime.UtcNow;
	}

	/// milliseconds until the video can be watched
	public long GetTimeLeft() {
		long left = timeLeft - (long)(DateTime.UtcNow - received).TotalMilliseconds;
		return left > 0 ? left : 0;
	}

	public bool IsReady {
		get { return GetTimeLeft() == 0; }
	}
}

/// <summary>
/// The timers of the rewarded videos, one per RewardingVideoType
/// </summary>
[TypeConverter(typeof(JSONTableConverter<RewardingVideoItemList, RewardingVideoItem>))]
public class RewardingVideoItemList : DbTable<RewardingVideoItem> {

}
