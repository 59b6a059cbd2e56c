/*
 * Exit node that finishes the graph it sits in. It either ends the parent node or, with SyncNode
 * off, stops every node without firing any output.
 */
using UnityEngine;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphNode("End", "FF0000")]
    public class End : Node
    {
        public bool SyncNode = true;
        public string SyncName = "Sync";
        public override void init()
        {
            base.init();
        }
        public void Sync()
        {
            if (graph.parentNode != null)
            {
                // With SyncNode on, an Execute parent fires its output named SyncName, so each End
                // can choose a different exit; any other parent just runs end().
                if (SyncNode)
                {
                    if (graph.parentNode is Execute)
                    {
                        (graph.parentNode as Execute).end(SyncName);
                    }
                    else
                    {
                        graph.parentNode.end();
                    }
                }
                else
                {
                    // Stops every node, this one included, and clears the running flags directly
                    // so no output of the parent fires.
                    foreach (Node n in graph.nodes)
                    {
                        n.end();
                    }
                    graph.isRunning = false;
                    graph.parentNode.isRunning = false;
                }
            }
            else
            {
                // With no parent there is nothing to sync, so only the local graph is stopped.
                Debug.LogWarning("The end's graph has no parent node. Ignoring.");
                foreach (Node n in graph.nodes)
                {
                    n.end();
                }
                graph.isRunning = false;
            }
        }
    }
}
