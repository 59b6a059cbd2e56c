/*
 * Sync sets the active state of the Object input to Active. When the input is not a GameObject
 * nothing continues, so the flow stops at this node.
 */
using UnityEngine;
using flowgraph;

namespace flowgraph.nodes.unity
{
	[FlowgraphNode("SetActive")]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("Object", AnchorType.Other)]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	public class SetActive : Node
	{
		public bool Active = true;
		public SetActive()
		{
		}

		public void Sync ()
		{
			GameObject obj = getInputValue("Object") as GameObject;

			if(obj != null)
			{
				obj.SetActive(Active);
				SyncVia("Sync");
			}
			else
			{
				return;
			}
		}
	}
}
