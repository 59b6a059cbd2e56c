/*
 * Sync calls end on the node stored in nodeToGo, then passes control on through the Sync output.
 */
using UnityEngine;

namespace flowgraph.nodes.common
{
	[System.Serializable]
	[FlowgraphOutput("Sync",AnchorType.Default)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphNode("Stop")]
	public class Stop : Node
	{
		public Node nodeToGo;
		public Stop()
		{
		}

		public void Sync()
		{
			nodeToGo.end();
			SyncVia("Sync");
		}
	}
}
