/*
 * getValue returns the stored object, which is hidden from the inspector, for any output name.
 */
using UnityEngine;

using flowgraph;

namespace flowgraph.nodes.data
{
	[FlowgraphOutput("Value", AnchorType.Other)]
	public class Data : Node
	{
		[HideInInspector]
		public object value;
		public Data()
		{
		}

		public override object getValue(string name)
		{
			return value;
		}
	}
}
