/*
 * Login scene that loads the saved PlayerInfo before starting crash reporting with its build
 * version and, when valid, the user id.
 */
using UnityEngine;


public class LoginScene : FlowgraphScene
{

	public override void init()
	{
		base.init();
		PlayerInfo.sharedInstance.Load();
		UnityEngine.CrashLog.CrashReporting.Init(
			"YOUR_CRASHLOG_APP_KEY",
			PlayerInfo.sharedInstance.BuildVersion,
			PlayerInfo.sharedInstance.userId.IsValid() ? PlayerInfo.sharedInstance.userId.ToString() : string.Empty);
	}
}
