/*
 * Sync finds one GameObject tagged with Tag. If found, it stores the object in the Object output
 * and fires On Found; otherwise it fires On not Found.
 */
using UnityEngine;

namespace flowgraph.nodes.unity
{
	[FlowgraphOutput("Object", AnchorType.Other)]
	[FlowgraphOutput("On Found", AnchorType.Event)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphNode("FindObjectWithTag")]
	[FlowgraphOutput("On not Found", AnchorType.Event)]
	public class FindObjectWithTag : Node
	{
		public string Tag;
		public FindObjectWithTag()
		{
		}

		public void Sync()
		{
			GameObject obj = GameObject.FindGameObjectWithTag(Tag);

			if(obj != null)
			{
				getOutputByTitle("Object").Value = obj;
				SyncVia("On Found");
			}
			else
			{
				SyncVia("On not Found");
			}
		}
	}
}
