/*
 * Stops its own graph and starts it again at the entry named SyncName, which is Sync by default.
 */
using UnityEngine;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphNode("Restart")]
    public class Restart : Node
    {
        public string SyncName = "Sync";

        public void Sync()
        {
            graph.Stop();
            graph.startGraph(SyncName);
        }
    }
}
