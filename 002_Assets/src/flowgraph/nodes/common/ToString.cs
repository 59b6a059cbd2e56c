/*
 * Sync reads the "data" input and writes its ToString text to the "result" output, or an empty
 * string when data is null. It then continues through Sync.
 */
using UnityEngine;

namespace flowgraph.nodes.common
{
	[FlowgraphOutput("Sync",AnchorType.Default)]
	[FlowgraphOutput("result", AnchorType.String)]
	[FlowgraphInput("data", AnchorType.Other)]
	[FlowgraphInput("Sync",AnchorType.Default)]
	[System.Serializable]
	public class ToString : Node
	{
		public ToString()
		{
		}

        public void Sync()
        {
            object data = getInputValue("data");
            string result = data == null ? string.Empty : data.ToString();
            setValue("result", result);
            SyncVia("Sync");
        }
	}
}
