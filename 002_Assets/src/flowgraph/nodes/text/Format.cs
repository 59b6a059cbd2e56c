/*
 * Builds a string by putting up to six inputs into the format field, and sends the result through
 * the Value output.
 */
using UnityEngine;
using flowgraph;

namespace flowgraph.nodes.text
{
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("0", AnchorType.Other)]
	[FlowgraphInput("1", AnchorType.Other)]
	[FlowgraphInput("2", AnchorType.Other)]
	[FlowgraphInput("3", AnchorType.Other)]
	[FlowgraphInput("4", AnchorType.Other)]
	[FlowgraphInput("5", AnchorType.Other)]
	[FlowgraphOutput("Value", AnchorType.String)]
	[FlowgraphOutput("Sync", AnchorType.Event)]
	[FlowgraphNode("Format")]
	[System.Serializable]
	public class Format : Node
	{
		public string format = string.Empty;

		public Format()
		{
		}

        public string getParam(int idx)
        {
            return getInputString(""+idx, string.Empty);
        }

        public void Sync()
        {
            string result = format;
            // Replaces {0} through {5} in turn with each input's text, using an empty string for a
            // missing input. For example, "Score {0}/{1}" with 7 and 10 gives "Score 7/10".
            // Because the replacement is done in order, a "{1}" inside input 0's text is replaced
            // as well.
            for (int i = 0; i <= 5; i++)
            {
                result = result.Replace("{" + i + "}", getParam(i));
            }

            setValue("Value", result);
            SyncVia("Sync");
        }
	}
}
