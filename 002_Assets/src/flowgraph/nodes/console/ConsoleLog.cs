/*
 * Sync writes the "text" input to GameConsole.Log, then passes control on through the Sync output.
 */
using flowgraph.nodes.common;

namespace flowgraph.nodes.console
{
	[FlowgraphNode("Log")]
	[FlowgraphOutput("Sync", AnchorType.Default)]
	[FlowgraphInput("Sync", AnchorType.Default)]
	[FlowgraphInput("text", AnchorType.String)]
	[System.Serializable]
	public class ConsoleLog : Node
	{
		public ConsoleLog()
		{
		}

        public void Sync()
        {
            GameConsole.Log(getInputString ("text"));
            SyncVia("Sync");
        }
	}
}
