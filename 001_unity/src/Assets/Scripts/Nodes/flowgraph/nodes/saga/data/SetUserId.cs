/*
 * Flowgraph node that stores the userId input on the shared PlayerInfo, saves it, then continues
 * through Sync.
 */
using UnityEngine;
using Saga.Security;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("userId", AnchorType.Value)]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	public class SetUserId : Node
	{
		public void Sync()
		{
			#region debug
			PlayerInfo.sharedInstance.userId = getInputString("userId", null);
			#endregion
			// Save runs after the assignment so the new id is the value that gets persisted.
			PlayerInfo.sharedInstance.Save();
			SyncVia("Sync");
		}
	}
}
