/*
 * Reads the enemy name from the current BattleController's battle, or gives an empty string when
 * no controller instance exists. setValue ignores writes.
 */
using UnityEngine;

namespace flowgraph.nodes.data.battle
{
	[FlowgraphNode("EnemyName")]
	[FlowgraphOutput("Value", AnchorType.String)]
	public class EnemyName : Node 
	{
		public EnemyName()
		{
		}

		public override object getValue (string name)
		{
			if(BattleController.Instance != null)
				return BattleController.Instance.battle.EnemyName;
			else
				return string.Empty;
		}

		public override void setValue(string outputTitle, object value)
		{
		}
	}
}
