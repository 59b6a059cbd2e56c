/*
 * Fires Sync1 through Sync4 in order, one per update, then ends on the following update.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync1", AnchorType.Default)]
    [FlowgraphOutput("Sync2", AnchorType.Default)]
    [FlowgraphOutput("Sync3", AnchorType.Default)]
    [FlowgraphOutput("Sync4", AnchorType.Default)]
    [FlowgraphNode("Sequence")]
    public class Sequence : Node
    {
        int idx = 0;
        public void Sync()
        {
            start();
        }
        public override void start()
        {
            base.start();
            idx = 0;
        }
        public override void update(float dt)
        {
            base.update(dt);
            // isRunning is not checked; idx alone paces the outputs. For example, updates one to
            // four fire Sync1 to Sync4, and the fifth update calls end.
            if (idx < 4)
            {
                idx++;
                // Slot 0 is never used because idx is incremented before the lookup.
                String[] results = new string[] { string.Empty, "Sync1", "Sync2", "Sync3", "Sync4" };
                SyncVia(results[idx]);
            }
            else
            {
                end();
            }
        }
    }
}
