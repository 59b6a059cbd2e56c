/*
 * Flowgraph node that opens the defeat view on the battle panel and continues through OnOk only
 * when the panel invokes the callback.
 */
using UnityEngine;
using FuncDouble = System.Func<double>;

namespace flowgraph.nodes.saga.battle.ui
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnRestart", AnchorType.Default)]
	[FlowgraphOutput("OnOk", AnchorType.Default)]
	public class ShowBattleLost : Node
	{
		public void Sync()
		{
			BattleController.Instance.battlePanel.showDefeat(() => SyncVia("OnOk"));
		}
	}
}
