/*
 * Entry node with only an output; Sync passes control straight to whatever is linked to it.
 */
using UnityEngine;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("Start", "FF0000")]
    public class Start : Node
    {
        public string SyncName = "Sync";
        public void Sync()
        {
            SyncVia("Sync");
        }
    }
}
