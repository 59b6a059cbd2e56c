/*
 * Sync looks up an active GameObject by Name. If found, it stores the object in the Object output
 * and fires On Found; otherwise it fires On not Found.
 */
using UnityEngine;

namespace flowgraph.nodes.unity
{
	[FlowgraphNode("FindObjectWithName")]
	[FlowgraphOutput("On not Found", AnchorType.Event)]
	[FlowgraphOutput("On Found", AnchorType.Event)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphOutput("Object", AnchorType.Other)]
	public class FindObjectWithName : Node
	{
		public string Name;
		public FindObjectWithName()
		{
		}

		public void Sync()
		{
			GameObject obj = GameObject.Find(Name);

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
