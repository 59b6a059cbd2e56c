/*
 * Holds control for Time seconds after Sync, then ends and fires its Sync output from update.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("Delay")]
    public class Delay : Node
    {
        public float Time = 0;
        [NonSerialized]
        [HideInInspector]
        public float timeElapsed = 0;

        public void Sync()
        {
            timeElapsed = 0;
            start();
        }

        public override void update(float dt)
        {
            base.update(dt);
            if (isRunning)
            {
                timeElapsed += dt;
                // This is checked only in update, so even Time 0 fires on the next update rather
                // than inside Sync; any time past Time is discarded.
                if (timeElapsed >= Time)
                {
                    end();
                    SyncVia("Sync");
                }
            }
        }

        public override float GetProgress()
        {
            if (isRunning)
            {
                return Mathf.Clamp01(timeElapsed / Time);
            }
            else
            {
                // An idle delay returns positive infinity, unlike the negative infinity of the
                // base class.
                return float.PositiveInfinity;
            }
        }
    }
}
