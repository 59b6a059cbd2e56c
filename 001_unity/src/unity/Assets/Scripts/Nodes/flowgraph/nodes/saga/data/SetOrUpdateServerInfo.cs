/*
 * Flowgraph node that hands the serverInfo input to PlayerInfo's clientInfo.
 */
using UnityEngine;
using Saga.Common;

namespace flowgraph.nodes.saga.data
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphInput("serverInfo", AnchorType.Types)]
	[FlowgraphOutput("Sync", AnchorType.None)]
	[FlowgraphNode("SetOrUpdateServerInfo")]
	public class SetOrUpdateServerInfo : Node
	{
		public void Sync()
		{
			// A missing input and a value of another type both end up null here; that case is only
			// logged, and the flow still continues through Sync.
			ServerInfo serverInfo = getInputValue("serverInfo", null) as ServerInfo;
			if(serverInfo != null)
			{
				PlayerInfo.sharedInstance.clientInfo.setServerInfo(serverInfo);
			}
			else
			{
				GameConsole.LogError("Server Info is NULL!");
			}
			SyncVia("Sync");
		}
	}
}
