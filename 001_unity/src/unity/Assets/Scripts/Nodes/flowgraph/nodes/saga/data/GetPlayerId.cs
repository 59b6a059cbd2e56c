/*
 * Flowgraph node that publishes PlayerInfo's playerId on the playerId output.
 */
using UnityEngine;
using Saga.Security;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnSuccess", AnchorType.Default)]
	[FlowgraphOutput("OnFailed", AnchorType.Default)]
	[FlowgraphOutput("playerId", AnchorType.Value)]
	public class GetPlayerId : Node
	{
		public void Sync()
		{
			string playerId = PlayerInfo.sharedInstance.playerId.ToString();
			// An empty id logs an error and takes OnFailed with no output set.
			if (!string.IsNullOrEmpty(playerId))
			{
				setValue("playerId", playerId);
				SyncVia("OnSuccess");
			}
			else
			{
				Debug.LogError ("Player id is NULL");
				SyncVia("OnFailed");
			}
		}
	}
}
