/*
 * Repeating timer that fires its Sync output every timeTotal seconds from start until end. When
 * stableSignal is off, it draws a new period after each fire.
 */
using UnityEngine;
using System;

namespace flowgraph.nodes.common
{
    [System.Serializable]
    [FlowgraphInput("Sync", AnchorType.Default)]
    [FlowgraphOutput("Sync", AnchorType.Default)]
    [FlowgraphNode("Signal")]
    public class Signal : Node
    {
        [NonSerialized]
        [HideInInspector]
        public float timeTotal = 0;
        [NonSerialized]
        [HideInInspector]
        public float timeElapsed = 0;
        public bool stableSignal = true;
        public float Time = 1f;
        public float Offset = 0;

        public void Sync()
        {
            start();
        }
        public override void start()
        {
            base.start();
            restartTimer();
        }
        public void restartTimer()
        {
            timeElapsed = 0;
            // Random.Range with float arguments includes both ends; for example, Time 1 and Offset
            // 0.5 give a period between 1 and 1.5 seconds, drawn again each cycle.
            timeTotal = stableSignal ? Time : UnityEngine.Random.Range(Time, Time + Offset);
        }
        public override void end()
        {
            base.end();
        }
        public override void update(float dt)
        {
            base.update(dt);
            if (isRunning)
            {
                timeElapsed += dt;
                // Elapsed time resets to zero after firing, so any overshoot is dropped and the
                // signal fires at most once per update.
                if (timeElapsed >= timeTotal)
                {
                    SyncVia("Sync");
                    restartTimer();
                }
            }
        }
        public override float GetProgress()
        {
            if (isRunning)
            {
                return Mathf.Clamp01(timeElapsed / timeTotal);
            }
            else
            {
                // An idle signal reports no progress.
                return float.NegativeInfinity;
            }
        }
    }
}
