/*
 * Opens the victory view on the battle panel; control leaves through OnClose from the panel's
 * callback.
 */
using UnityEngine;
using Action = System.Action;

namespace flowgraph.nodes.saga.battle.ui
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnClose", AnchorType.Default)]
	public class ShowBattleWon : Node
	{
		public void Sync()
		{
			BattleController.Instance.battlePanel.showVictory(() => SyncVia("OnClose"));
		}
	}
}
