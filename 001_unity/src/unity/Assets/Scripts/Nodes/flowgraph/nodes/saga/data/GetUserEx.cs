/*
 * Reloads PlayerInfo and splits the flow on whether the stored user info is valid, passing name
 * and password out in both cases.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnNewUser", AnchorType.Default)]
	[FlowgraphOutput("OnOldUser", AnchorType.Default)]
	[FlowgraphOutput("userName", AnchorType.Value)]
	[FlowgraphOutput("userPass", AnchorType.Value)]
	public class GetUserEx : Node
	{
		public void Sync()
		{
			PlayerInfo.sharedInstance.Load();
			string userName = PlayerInfo.sharedInstance.userName.ToString(),
			userPass = PlayerInfo.sharedInstance.userPass.ToString();

			// For a new user an error is logged and the device name replaces the stored name,
			// while the stored password is passed on unchanged.
			if (!PlayerInfo.sharedInstance.isUserInfoValid())
			{
				Debug.LogError("Invalid user info");
				userName = PlayerInfo.sharedInstance.deviceName;
				setValue("userName", userName);
				setValue("userPass", userPass);
				SyncVia("OnNewUser");
			}
			else
			{
				setValue("userName", userName);
				setValue("userPass", userPass);
				SyncVia("OnOldUser");
			}
		}
	}
}
