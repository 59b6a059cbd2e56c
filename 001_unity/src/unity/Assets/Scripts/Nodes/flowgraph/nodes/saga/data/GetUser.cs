/*
 * Flowgraph node that reloads the saved PlayerInfo and publishes its user id, name and password as
 * string outputs before continuing through Sync.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("Sync", AnchorType.None)]
	[FlowgraphOutput("userId", AnchorType.Value)]
	[FlowgraphOutput("userName", AnchorType.Value)]
	[FlowgraphOutput("userPass", AnchorType.Value)]
	public class GetUser : Node
	{
		public void Sync()
		{
			#region debug
			// Load runs first so the outputs reflect the stored values rather than whatever is in
			// memory.
			PlayerInfo.sharedInstance.Load();
			#endregion
			string userId = PlayerInfo.sharedInstance.userId.ToString(),
				userName = PlayerInfo.sharedInstance.userName.ToString(),
				userPass = PlayerInfo.sharedInstance.userPass.ToString();

			setValue("userId", userId);
			setValue("userName", userName);
			setValue("userPass", userPass);
			SyncVia("Sync");
		}
	}
}
