/*
 * Stores the playerId input on the shared PlayerInfo, persists it with Save, then continues
 * through Sync.
 */
using UnityEngine;
using Saga.Security;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("playerId", AnchorType.Value)]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	public class SetPlayerId : Node
	{
		public void Sync()
		{
			#region debug
			PlayerInfo.sharedInstance.playerId = getInputString("playerId", null);
			#endregion
			PlayerInfo.sharedInstance.Save();
			SyncVia("Sync");
		}
	}
}
