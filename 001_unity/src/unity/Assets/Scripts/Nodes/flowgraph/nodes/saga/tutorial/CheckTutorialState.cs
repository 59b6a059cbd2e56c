/*
 * Routes the flow on whether the current tutorial step lies in the range from..to.
 */
using UnityEngine;

namespace flowgraph.nodes.saga.tutorial
{
	[System.Serializable]
	[FlowgraphInput("Sync", AnchorType.None)]
	[FlowgraphOutput("OnActive", AnchorType.Default)]
	[FlowgraphOutput("OnInactive", AnchorType.Default)]
	public class CheckTutorialState : Node
	{
		public TutorialStep from;
		public TutorialStep to;
		
		/// <summary>
		/// The range is inclusive on both ends by the enum's integer values: from 3 and to 5 accept
		/// 3, 4 and 5. With from above to nothing matches, and every Sync goes to OnInactive.
		/// </summary>
		private bool containsStep(TutorialStep s0)
		{
			int s = (int)s0;
			return s >= (int)from && s <= (int)to;
		}
		
		public void Sync()
		{
			GameConsole.LogFormat("Current tutorial step: {0}", TutorialManager.Instance.CurrentStep);
			if(containsStep(TutorialManager.Instance.CurrentStep))
			{
				SyncVia("OnActive");
			}
			else
			{
				SyncVia("OnInactive");
			}
		}
	}
}
