/*
 * Flowgraph node whose Sync input passes control straight on through OnClose.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.battle.ui
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnClose", AnchorType.Default)]
	public class ShowBattlePause : Node
	{
		public void Sync()
		{
			SyncVia("OnClose");
		}
	}
}
