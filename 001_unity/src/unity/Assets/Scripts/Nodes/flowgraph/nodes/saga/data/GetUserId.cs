/*
 * Publishes PlayerInfo's userId on the userId output and takes OnSuccess, or takes OnFailed when
 * its string form is empty.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnSuccess", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("userId", AnchorType.Types)]
	public class GetUserId : Node
	{
		public void Sync()
		{
			string userId = PlayerInfo.sharedInstance.userId.ToString();
			if (!string.IsNullOrEmpty(userId))
			{
				setValue("userId", userId);
				SyncVia("OnSuccess");
			}
			else
			{
				SyncVia("OnFailed");
			}
		}
	}
}
