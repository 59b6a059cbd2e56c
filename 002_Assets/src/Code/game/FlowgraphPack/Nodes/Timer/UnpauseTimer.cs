/*
 * Flowgraph node that, on its Sync input, unpauses the timer tagged timerTag through
 * StartTimer.pauseTimer and then passes Sync on to its output.
 */
using System;

using UnityEngine;

namespace flowgraph.nodes.timer {
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    public class UnpauseTimer : Node {

        public String timerTag;

        public void Sync() {
            StartTimer.pauseTimer(timerTag,false);
            SyncVia("Sync");
        }

        public override string Title {
            get { return String.Format("Unpause Timer [{0}]",timerTag); }
        }
    }

}
