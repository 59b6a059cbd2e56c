/*
 * Flowgraph node that, on Sync, reads and removes the named timer from StartTimer's table. It
 * outputs the tag and the elapsed whole seconds, then fires OnSuccess. If the timer is missing,
 * Seconds is −1 and OnFailed fires.
 */
using System;
using UnityEngine;

namespace flowgraph.nodes.timer
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("OnSuccess", AnchorType.Event)]
    [FlowgraphOutput("OnFailed", AnchorType.Event)]
    [FlowgraphOutput("Seconds", AnchorType.Integer)]
    [FlowgraphOutput("Tag", AnchorType.String)]
    public class StopTimer : Node
    {
        public string timerTag;
        public bool includePlayerPauseTime = true;

        public override string Title
        {
            get
            {
                return string.Format("Stop Timer [{0}]", timerTag);
            }
        }

        public void Sync()
        {
            TimeSpan span = TimeSpan.Zero;
            // we got a duration
            if (StartTimer.getTimerDuration(this.timerTag, out span))
            {
                // Removing the timer means a second stop with the same tag takes the OnFailed
                // path.
                StartTimer.removeTimer(this.timerTag);
                setValue("Tag", this.timerTag);
                // Rounds to the nearest whole second, for example 12.6 s gives 13.
                setValue("Seconds", Mathf.RoundToInt((float)span.TotalSeconds));
                SyncVia("OnSuccess");
            }
            else
            {
                setValue("Tag", this.timerTag);
                setValue("Seconds", -1);
                SyncVia("OnFailed");
            }
        }
    }
}
