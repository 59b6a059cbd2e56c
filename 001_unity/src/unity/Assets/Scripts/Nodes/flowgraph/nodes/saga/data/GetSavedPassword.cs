/*
 * Copies PlayerInfo's playerId to the playerId output and takes OnSuccess, or takes OnFailed
 * without logging when the id string is empty.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnSuccess", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("playerId", AnchorType.Types)]
	public class GetSavedPassword : Node
	{
		public void Sync()
		{
			string playerId = PlayerInfo.sharedInstance.playerId.ToString();
			if (!string.IsNullOrEmpty(playerId))
			{
				setValue("playerId", playerId);
				SyncVia("OnSuccess");
			}
			else
			{
				SyncVia("OnFailed");
			}
		}
	}
}
